/*
 * Reads an e-mail into a package with one chapter. MimeKit loads the cached copy. The subject, or
 * the file name when the subject is blank, names the chapter. The plain-text body, or text pulled
 * from the HTML body, is split into one paragraph per non-empty line. File properties come from
 * the original path.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using MimeKit;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Texts.EML
{
    /// <summary>
    /// 電子メールを件名の章として読み、本文（テキスト部分、なければ HTML 部分の文字）を段落ごとに入れます
    /// </summary>
    public class EMLReader : IDocumentReader
    {
        private readonly string origPath;
        private readonly IEMLReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public EMLReader(string path, IEMLReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                var path = this.readcache.CopyFile(this.origPath);

                var file = new FileMetaDataReader(this.origPath);

                // ヘッダ、転送エンコーディング、文字コードの解読は MimeKit に任せる
                var message = MimeMessage.Load(path, token);
                // A subject of only whitespace counts as missing, and only the first line of the
                // chosen name is used.
                var name = string.IsNullOrWhiteSpace(message.Subject) ? file.NameWithoutExtenson : message.Subject;

                var tree = new ChapterTree() { Name = file.NameWithoutExtenson };
                tree.Children.Add(new DocumentChapter()
                {
                    HasParagraphs = true,
                    HasTables = false,
                    Name = name.GetFirstLine().Trim(),
                    Level = default(int?),
                    Paragraphs = new Paragraphs(this.GetParagraphs(message.TextBody ?? GetHtmlText(message.HtmlBody), token).ToList()),
                });

                return new DocumentPackage()
                {
                    ChapterTree = tree,
                    Properties = file.GetProperties().ToList(),
                    Rubies = new List<RubyInfo>(),
                };
            });
        }

        // HTML の空白は表示と同じく詰め、改行とブロック要素の前後で行を分ける
        private static string GetHtmlText(string html)
        {
            // A null body gives an empty string, so GetParagraphs always receives a non-null
            // value.
            if (html == null) return "";
            var doc = new HtmlParser().ParseDocument(html);
            foreach (var t in doc.Body.Descendents<IText>())
            {
                // Whitespace runs are collapsed first, so a source newline inside text such as
                // "a\n  b" becomes "a b" and does not start a new paragraph.
                t.Data = Regex.Replace(t.Data, @"[ \t\r\n\f]+", " ");
            }
            // The newlines are inserted after collapsing, so they survive as line breaks. Nested
            // blocks can give several empty lines, which GetParagraphs later drops.
            foreach (var e in doc.Body.QuerySelectorAll("br, p, div, li, tr, h1, h2, h3, h4, h5, h6, blockquote"))
            {
                e.Before(doc.CreateTextNode("\n"));
                e.After(doc.CreateTextNode("\n"));
            }
            // Only spaces are trimmed from each line, so indentation left by the collapsing does
            // not reach the paragraphs.
            return string.Join("\n", doc.Body.TextContent.Split('\n').Select(l => l.Trim(' ')));
        }

        // 本文の一行を一段落とし、空行は飛ばす
        private IEnumerable<Contents> GetParagraphs(string body, CancellationToken token)
        {
            // "\r\n" comes first so a CRLF splits once. RemoveEmptyEntries drops blank lines, but
            // lines of only spaces still reach the Any check.
            foreach (var line in body.Split(new[] { "\r\n", "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries))
            {
                token.ThrowIfCancellationRequested();
                var c = new Contents();
                c.AppendText(line);
                // A line is kept only if AppendText added some content to it.
                if (c.Any())
                {
                    yield return c;
                }
            }
        }
    }
}
