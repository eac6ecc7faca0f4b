/*
 * Packs an EPUB 2 zip whose spine holds one XHTML document and one DTBook, with an NCX whose
 * navPoints can be swapped, and reads it through ReaderSelector. The tests check that navPoints
 * split the XHTML at their target ids into nested chapters and that text before the first target
 * stays with the first one. They also check that the DTBook, which no navPoint names, becomes its
 * own chapter titled by its head meta, and that documents without ids still read.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.MetaData;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class EPUB2ReaderTests
    {
        /// <summary>
        /// An XHTML document split by the NCX (前書き, holding 詳細), its body beginning with a line break
        /// before its first id element as pandoc writes it, and a DTBook without doctitle
        /// that no navPoint names, titled only by its head meta. 詳細's id is not ASCII. Other
        /// navPoints, body of c1 or book element may be given.
        /// </summary>
        private static string CreateEpub(
            string navPoints = "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>前書き</text></navLabel><content src=\"c1.xhtml#s1\"/>" +
                "<navPoint id=\"n2\" playOrder=\"2\"><navLabel><text>詳細</text></navLabel><content src=\"c1.xhtml#詳細-1\"/></navPoint></navPoint>",
            string body = "\n<div id=\"s1\"><h1>前書き</h1></div><p id=\"p1\">はじめ。</p><h2 id=\"詳細-1\">詳細</h2><p><ruby>漢字<rt>かんじ</rt></ruby>です。</p>",
            string bookElement = "<book><bodymatter><level1 id=\"l1\"><p>本文です。</p></level1></bodymatter></book>")
        {
            var opf = "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"id\">" +
                "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>本</dc:title><dc:language>ja</dc:language></metadata>" +
                "<manifest><item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>" +
                "<item id=\"c1\" href=\"c1.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"b\" href=\"book.xml\" media-type=\"application/x-dtbook+xml\"/></manifest>" +
                "<spine toc=\"ncx\"><itemref idref=\"c1\"/><itemref idref=\"b\"/></spine></package>";
            var ncx = "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head/><docTitle><text>本</text></docTitle><navMap>" +
                navPoints + "</navMap></ncx>";
            var c1 = "<html><head><title>前</title></head><body>" + body + "</body></html>";
            var book = "<dtbook xmlns=\"http://www.daisy.org/z3986/2005/dtbook/\" version=\"2005-3\"><head><meta name=\"dc:Title\" content=\"本編\"/></head>" +
                bookElement + "</dtbook>";
            // The container.xml text is shared with EPUB3ReaderTests; the package file sits at
            // OEBPS/content.opf, beside the NCX and both documents.
            return ReaderTestHelper.WriteZip(Path.Combine(ReaderTestHelper.NewFolder(), "本.epub"),
                ("mimetype", "application/epub+zip"), ("META-INF/container.xml", EPUB3ReaderTests.Container), ("OEBPS/content.opf", opf),
                ("OEBPS/toc.ncx", ncx), ("OEBPS/c1.xhtml", c1), ("OEBPS/book.xml", book));
        }

        [Fact]
        public void ReadsNcxChaptersAndDtBookTitledByItsMeta()
        {
            // With EPUB3RubyMode.Word, the expected text keeps only the ruby base, so 漢字 with its
            // rt かんじ reads as 漢字です。.
            var setting = new ReaderSetting { EPUB3RubyMode = EPUB3RubyMode.Word };

            var doc = ReaderTestHelper.Read(new ReaderSelector(setting, ReaderTestHelper.Cache()).Select(CreateEpub()));

            var chapters = doc.ChapterTree.Children;
            // The DTBook has no navPoint, so it is expected as a second chapter named 本編 from its
            // dc:Title meta rather than the package title 本.
            Assert.Equal(new[] { "前書き", "本編" }, chapters.Select(c => c.Name));
            Assert.Equal(0, chapters[0].Level);
            // The leading line break and the div around 前書き add no empty paragraph, and はじめ。 stays
            // here because the next navPoint target is 詳細-1.
            Assert.Equal(new[] { "前書き", "はじめ。" }, chapters[0].Paragraphs.Select(p => p.Text));
            var section = chapters[0].Children.Single();
            Assert.Equal("詳細", section.Name);
            Assert.Equal(chapters[0].Level + 1, section.Level);
            Assert.Equal(new[] { "詳細", "漢字です。" }, section.Paragraphs.Select(p => p.Text));
            Assert.Equal(new[] { "本文です。" }, chapters[1].Paragraphs.Select(p => p.Text));
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.DcLanguage && p.Value == "ja");
        }

        [Fact]
        public void SiblingNavPointsIntoOneDocumentKeepTheirSectionsAndTheTextBeforeThem()
        {
            var navPoints = "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>前書き</text></navLabel><content src=\"c1.xhtml#s1\"/></navPoint>" +
                "<navPoint id=\"n2\" playOrder=\"2\"><navLabel><text>詳細</text></navLabel><content src=\"c1.xhtml#s2\"/></navPoint>";
            // 序。 comes before the first target s1, and the img has only alt text; the expected
            // paragraphs put 序。 in the first section and read 図一 inline after 図.
            var body = "<p>序。</p><h1 id=\"s1\">前書き</h1><p>図<img alt=\"図一\"/></p><h2 id=\"s2\">詳細</h2>";
            // The DTBook's own 序。 sits outside level1, and the second chapter expects it joined
            // with 本文です。 into one paragraph.
            var book = "<book><bodymatter><p>序。</p><level1 id=\"l1\"><p>本文です。</p></level1></bodymatter></book>";

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreateEpub(navPoints, body, book)));

            var chapter = doc.ChapterTree.Children[0];
            // Sibling navPoints into one document are expected as two children under the first
            // chapter rather than as separate top-level chapters.
            Assert.Equal(new[] { "前書き", "詳細" }, chapter.Children.Select(c => c.Name));
            Assert.Equal(new[] { "序。", "前書き", "図図一" }, chapter.Children[0].Paragraphs.Select(p => p.Text));
            Assert.Equal(new[] { "序。本文です。" }, doc.ChapterTree.Children[1].Paragraphs.Select(p => p.Text));
        }

        [Fact]
        public void ReadsDocumentsWithoutIds()
        {
            // A content src without a fragment, a body of bare text and a level1 without an id
            // check that reading needs no ids at all.
            var navPoints = "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>前書き</text></navLabel><content src=\"c1.xhtml\"/></navPoint>";

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(
                CreateEpub(navPoints, "はじめ。", "<book><bodymatter><level1><p>本文です。</p></level1></bodymatter></book>")));

            var chapters = doc.ChapterTree.Children;
            Assert.Equal(new[] { "はじめ。" }, chapters[0].Paragraphs.Select(p => p.Text));
            Assert.Equal(new[] { "本文です。" }, chapters[1].Paragraphs.Select(p => p.Text));
        }
    }
}
