/*
 * Writes a Shift_JIS text file containing Aozora-style ruby and reads it under each ruby mode. It
 * checks the paragraphs, the ruby list and the file-name property.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Texts.Text;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Cydevex.Tests
{
    public class TextReaderTests
    {
        /// <summary>
        /// DoNothing keeps 《かんじ》 in the text, OverWrite puts the reading in place of the base word,
        /// and Delete drops the reading.
        /// </summary>
        [Theory]
        [InlineData(TextAozoraRubyMode.DoNothing, "PDF漢字《かんじ》を読む。")]
        [InlineData(TextAozoraRubyMode.OverWrite, "PDFかんじを読む。")]
        [InlineData(TextAozoraRubyMode.Delete, "PDF漢字を読む。")]
        public void ReadsShiftJisTextWithAozoraRubyUnderEachMode(TextAozoraRubyMode mode, string first)
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "本.txt");
            File.WriteAllBytes(path, Encoding.GetEncoding("shift_jis").GetBytes("PDF漢字《かんじ》を読む。次の文。"));
            var setting = new ReaderSetting { TextAozoraRubyMode = mode };

            var doc = ReaderTestHelper.Read(new ReaderSelector(setting, ReaderTestHelper.Cache()).Select(path));

            var chapter = doc.ChapterTree.Children.Single();
            // With no headings, the whole file is one chapter named after the file without its
            // extension. The text is split into a paragraph after each 。.
            Assert.Equal("本", chapter.Name);
            Assert.Equal(new[] { first, "次の文。" }, chapter.Paragraphs.Select(p => p.Text));
            // the base word is the kanji alone, without the ASCII letters before it
            Assert.Equal("漢字", doc.Rubies.Single().Word);
            Assert.Equal("かんじ", doc.Rubies.Single().Reading);
            // The file name, with its extension, appears as a property value.
            Assert.Contains(doc.Properties, p => p.Value == "本.txt");
        }
    }
}
