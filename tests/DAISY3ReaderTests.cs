/*
 * Builds a small DAISY 3 book and reads it through ReaderSelector or through DAISY3Reader
 * directly. The book is an OPF package with an NCX, one SMIL file and a DTBook. The NCX nests 第一節
 * inside 第一章, and each navPoint targets a SMIL par whose text refers to a DTBook element. The
 * tests check nesting, levels, paragraph text, narrator and title metadata, a package placed one
 * folder below the one handed to the reader, and clip times read under a decimal-comma culture.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.DAISY3;
using Cydevex.JukeDoX.Documents.MetaData;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Cydevex.Tests
{
    public class DAISY3ReaderTests
    {
        /// <summary>
        /// An OEBPS 1.2 package: NCX 第一章 holding 第一節, one SMIL file with an audio clip, one
        /// DTBook; in the given subfolder of the returned folder.
        /// </summary>
        private static string CreateBook(string sub = "")
        {
            var folder = ReaderTestHelper.NewFolder();
            // With the default empty sub, Path.Combine gives folder itself; the returned folder is
            // always the outer one, so a non-empty sub leaves the whole package one level down.
            ReaderTestHelper.WriteFiles(Path.Combine(folder, sub),
                ("book.opf", "<package xmlns=\"http://openebook.org/namespaces/oeb-package/1.0/\" unique-identifier=\"uid\"><metadata>" +
                    "<dc-metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:Title>本</dc:Title></dc-metadata>" +
                    "<x-metadata><meta name=\"dtb:narrator\" content=\"読み手\"/></x-metadata></metadata>" +
                    "<manifest><item id=\"ncx\" href=\"navigation.ncx\" media-type=\"application/x-dtbncx+xml\"/>" +
                    "<item id=\"s1\" href=\"s1.smil\" media-type=\"application/smil\"/><item id=\"book\" href=\"book.xml\" media-type=\"application/x-dtbook+xml\"/></manifest>" +
                    "<spine><itemref idref=\"s1\"/></spine></package>"),
                ("navigation.ncx", "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head/><docTitle><text>本</text></docTitle><navMap>" +
                    "<navPoint id=\"n1\" playOrder=\"1\"><navLabel><text>第一章</text></navLabel><content src=\"s1.smil#p1\"/>" +
                    "<navPoint id=\"n2\" playOrder=\"2\"><navLabel><text>第一節</text></navLabel><content src=\"s1.smil#p2\"/></navPoint></navPoint></navMap></ncx>"),
                ("s1.smil", "<smil xmlns=\"http://www.w3.org/2001/SMIL20/\"><head/><body><seq id=\"root\"><par id=\"p1\"><text src=\"book.xml#h1\"/>" +
                    "<audio src=\"a.mp3\" clipBegin=\"0:00:00.000\" clipEnd=\"0:00:01.500\"/></par>" +
                    "<par id=\"p2\"><text src=\"book.xml#h2\"/></par><par id=\"p3\"><text src=\"book.xml#t3\"/></par></seq></body></smil>"),
                ("book.xml", "<dtbook xmlns=\"http://www.daisy.org/z3986/2005/dtbook/\" version=\"2005-3\"><head/><book><bodymatter><level1>" +
                    "<h1 id=\"h1\">第一章</h1><level2><h2 id=\"h2\">第一節</h2><p id=\"t3\">本文。</p></level2></level1></bodymatter></book></dtbook>"));
            return folder;
        }

        [Fact]
        public void ReadsNcxChaptersWithDtBookText()
        {

            // The folder, not a file, is handed to Select here, unlike the DAISY 2 tests, which
            // pass ncc.html.
            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreateBook()));

            Assert.Equal("本", doc.ChapterTree.Name);
            var chapter = doc.ChapterTree.Children.Single();
            // Levels start at 0 for the outermost navPoint and rise by one for each nesting.
            Assert.Equal(("第一章", 0), (chapter.Name, chapter.Level));
            Assert.Equal(new[] { "第一章" }, chapter.Paragraphs.Select(p => p.Text));
            var section = chapter.Children.Single();
            Assert.Equal(("第一節", 1), (section.Name, section.Level));
            // The p3 par has no navPoint, so 本文。 follows the section of the heading before it.
            Assert.Equal(new[] { "第一節", "本文。" }, section.Paragraphs.Select(p => p.Text));
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.OpfNarrator && p.Value == "読み手");
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.DcTitle && p.Value == "本");
        }

        [Fact]
        public void ReadsAPackageWhoseOpfIsInASubfolder()
        {
            // Skips ReaderSelector and gives DAISY3Reader the outer folder while book.opf sits in
            // its 本 subfolder, so the reader must look below the folder it is given.
            var doc = ReaderTestHelper.Read(new DAISY3Reader(CreateBook("本"), new ReaderSetting(), ReaderTestHelper.Cache()));

            Assert.Equal("第一章", doc.ChapterTree.Children.Single().Name);
        }

        [Fact]
        public void ReadsClipTimesUnderACultureWithADecimalComma()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under fr-FR, culture-sensitive parsing of clock values such as 0:00:01.500 expects a
            // decimal comma; finally restores the culture so later tests on this thread are
            // unaffected.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreateBook()));

                Assert.Equal("第一章", doc.ChapterTree.Children.Single().Name);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
