/*
 * Writes raw .eml files and reads them through ReaderSelector, expecting each mail to become a
 * single chapter. The first test covers a B-encoded subject and a quoted-printable body with a
 * soft line break. The second covers text pulled from an HTML-only body, where style content is
 * dropped and p and br start new paragraphs.
 */
using Cydevex.JukeDoX.Documents;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Cydevex.Tests
{
    public class EMLReaderTests
    {
        // ISO-2022-JP の件名が章の名前に、quoted-printable の本文が行ごとの段落になる
        [Fact]
        public void ReadsSubjectAsChapterAndBodyAsParagraphs()
        {
            // The subject is turned into ISO-2022-JP bytes and then Base64, which forms the
            // encoded word placed between =?ISO-2022-JP?B? and ?= in the header.
            var subject = Convert.ToBase64String(Encoding.GetEncoding("iso-2022-jp").GetBytes("会議のお知らせ"));
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "mail.eml");
            // The blank line separates the two paragraphs; the = at the end of "see you=" is a
            // soft line break, so that line joins " soon" into "see you soon".
            File.WriteAllText(path,
                "From: a@example.com\r\nSubject: =?ISO-2022-JP?B?" + subject + "?=\r\nMIME-Version: 1.0\r\n" +
                "Content-Type: text/plain; charset=utf-8\r\nContent-Transfer-Encoding: quoted-printable\r\n\r\n" +
                "=E6=98=8E=E6=97=A5=E3=80=82\r\n\r\nsee you=\r\n soon\r\n");

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(path));

            var chapter = doc.ChapterTree.Children.Single();
            Assert.Equal("会議のお知らせ", chapter.Name);
            Assert.Equal(new[] { "明日。", "see you soon" }, chapter.Paragraphs.Select(p => p.Text));
            Assert.Contains(doc.Properties, p => p.Value == "mail.eml");
        }

        // 本文が text/html だけのメールは、その HTML の文字をブロックと改行ごとの段落として読む
        [Fact]
        public void ReadsTheTextOfAnHtmlOnlyBody()
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "html.eml");
            // UTF8Encoding(false) writes no byte order mark, so the file starts directly with the
            // From header.
            File.WriteAllText(path,
                "From: a@example.com\r\nSubject: html\r\nMIME-Version: 1.0\r\nContent-Type: text/html; charset=utf-8\r\n\r\n" +
                "<html><head><style>p { color: red; }</style></head><body><div><p>明日は\r\n<b>会議</b>です。</p>" +
                "<p>場所は<br>本館</p></div></body></html>\r\n", new UTF8Encoding(false));

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(path));

            Assert.Equal(new[] { "明日は 会議です。", "場所は", "本館" }, doc.ChapterTree.Children.Single().Paragraphs.Select(p => p.Text));
        }
    }
}
