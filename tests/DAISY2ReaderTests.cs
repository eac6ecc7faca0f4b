/*
 * Builds a small DAISY 2 book on disk and reads it from its ncc.html through ReaderSelector. Each
 * ncc heading links to a SMIL par whose text points into text.html. The tests check that heading
 * levels become nested chapters and that paragraphs follow the SMIL order. They also check that an
 * image keeps its bytes, that a master.smil in a default namespace still lists its sections, and
 * that a decimal-comma thread culture does not stop the book from being read.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.MetaData;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Cydevex.Tests
{
    public class DAISY2ReaderTests
    {
        /// <summary>
        /// An h1 and an h2 heading in ncc.html, one SMIL file with an audio clip, and a text file
        /// whose last paragraph holds an image without alt and one without src; a master.smil when
        /// one is given.
        /// </summary>
        private static string CreateBook(string masterSmil = null)
        {
            var folder = ReaderTestHelper.NewFolder();
            ReaderTestHelper.WriteFiles(folder,
                ("ncc.html", "<html><head><title>本</title><meta name=\"dc:creator\" content=\"著者\"/></head><body>" +
                    "<h1 id=\"n1\"><a href=\"s1.smil#p1\">第一章</a></h1><h2 id=\"n2\"><a href=\"s1.smil#p2\">第一節</a></h2></body></html>"),
                ("s1.smil", "<smil><head/><body><seq><par id=\"p1\"><text src=\"text.html#t1\"/>" +
                    "<audio src=\"a.mp3\" clip-begin=\"npt=0.000s\" clip-end=\"npt=1.500s\"/></par>" +
                    "<par id=\"p2\"><text src=\"text.html#t2\"/></par><par id=\"p3\"><text src=\"text.html#t3\"/></par></seq></body></smil>"),
                ("text.html", "<html><head><title>本</title></head><body><h1 id=\"t1\">第一章</h1><h2 id=\"t2\">第一節</h2>" +
                    "<p id=\"t3\">本文。<img src=\"fig.png\"/><img alt=\"図一\"/></p></body></html>"));
            // Only fig.png exists on disk; the img that has alt but no src can only add its alt
            // text, 図一, to the paragraph.
            File.WriteAllBytes(Path.Combine(folder, "fig.png"), new byte[] { 1, 2, 3 });
            if (masterSmil != null) ReaderTestHelper.WriteFiles(folder, ("master.smil", masterSmil));
            return folder;
        }

        [Fact]
        public void ReadsHeadingsAsNestedChaptersWithTextAndImages()
        {

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(Path.Combine(CreateBook(), "ncc.html")));

            Assert.Equal("本", doc.ChapterTree.Name);
            var chapter = doc.ChapterTree.Children.Single();
            // The ncc h1 is expected to give level 1 here, while the DAISY 3 NCX tests expect 0
            // for their top navPoint.
            Assert.Equal(("第一章", 1), (chapter.Name, chapter.Level));
            Assert.Equal(new[] { "第一章" }, chapter.Paragraphs.Select(p => p.Text));
            var section = chapter.Children.Single();
            Assert.Equal(("第一節", 2), (section.Name, section.Level));
            // The p3 par has no ncc heading of its own, so its paragraph stays with the last
            // heading before it; fig.png has no alt, so it adds no text.
            Assert.Equal(new[] { "第一節", "本文。図一" }, section.Paragraphs.Select(p => p.Text));
            // Single requires exactly one image content in the paragraph, so the img without src
            // must yield none.
            var image = section.Paragraphs.Last().Single(c => c.Image != null).Image;
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(image.LocalPath));
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.DcCreator && p.Value == "著者");
        }

        [Fact]
        public void ReadsSectionsListedByAMasterSmilInADefaultNamespace()
        {
            var folder = CreateBook("<smil xmlns=\"http://www.w3.org/2001/SMIL20/\"><head/><body><ref src=\"s1.smil\"/></body></smil>");

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(Path.Combine(folder, "ncc.html")));

            Assert.Equal(new[] { "第一章" }, doc.ChapterTree.Children.Select(c => c.Name));
        }

        [Fact]
        public void ReadsClipTimesUnderACultureWithADecimalComma()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            // fr-FR writes decimals with a comma, so clip times such as npt=1.500s must not be
            // parsed with the thread culture; finally puts the caller's culture back for later
            // tests on this thread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
            try
            {
                var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(Path.Combine(CreateBook(), "ncc.html")));

                Assert.Equal(new[] { "第一章" }, doc.ChapterTree.Children.Select(c => c.Name));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
