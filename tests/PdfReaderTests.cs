/*
 * Builds a three-page PDF with PdfPig's writer, with bookmarks that nest two sections under the
 * first chapter, and reads it with PDFReader in two modes. With PdfOutlineMode on, the chapter
 * tree follows the bookmarks, and each chapter's text runs from its destination to the next
 * bookmark's. With it off, each page becomes one chapter. BuildPdf writes a new file on each call,
 * so the tests share nothing.
 */
using System.IO;
using System.Linq;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.PDF;
using Cydevex.JukeDoX.Documents.Reader;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Outline;
using UglyToad.PdfPig.Outline.Destinations;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace Cydevex.Tests
{
    /// <summary>A PDF read by its bookmarks or by its pages.</summary>
    public class PdfReaderTests
    {
        /// <summary>
        /// Page 1: a preface, chapter one and section 1.1; page 2: section 1.2; page 3: chapter two.
        /// The bookmarks nest the sections under chapter one.
        /// </summary>
        private static string BuildPdf()
        {
            var builder = new PdfDocumentBuilder();
            builder.DocumentInformation.Title = "Test Book";
            builder.DocumentInformation.Author = "Taro";
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            // Each y is in points from the bottom of the page. Bookmark tops fall between lines so
            // that a destination splits the text. For example, Section One One's top of 515 is
            // below alpha text at 680 and above its heading at 500.
            var pages = new[]
            {
                new[] { (750, "Preface words"), (700, "Chapter One"), (680, "alpha text"), (500, "Section One One"), (480, "beta text") },
                new[] { (750, "Section One Two"), (730, "gamma text") },
                new[] { (750, "Chapter Two"), (730, "delta text") },
            };
            foreach (var lines in pages)
            {
                var page = builder.AddPage(PageSize.A4);
                foreach (var (y, text) in lines)
                    page.AddText(text, 12, new PdfPoint(50, y), font);
            }
            // Page numbers here match the pages added above, 1 to 3. Each destination's top is the
            // y coordinate that marks where that bookmark's text begins.
            BookmarkNode Mark(string title, int level, int page, double top, params BookmarkNode[] children) =>
                new DocumentBookmarkNode(title, level, new ExplicitDestination(page, ExplicitDestinationType.XyzCoordinates, new ExplicitDestinationCoordinates(0, top)), children);
            // Chapter One's top of 715 lies between Preface words at 750 and its heading at 700,
            // so the preface comes before every bookmark.
            builder.Bookmarks = new Bookmarks(new[]
            {
                Mark("Chapter One", 0, 1, 715, Mark("Section One One", 1, 1, 515), Mark("Section One Two", 1, 2, 765)),
                Mark("Chapter Two", 0, 3, 765),
            });
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "book.pdf");
            File.WriteAllBytes(path, builder.Build());
            return path;
        }

        /// <summary>
        /// The reader is constructed directly, with the mode in its setting, on a freshly built
        /// PDF.
        /// </summary>
        private static DocumentPackage Read(bool outlineMode) =>
            ReaderTestHelper.Read(new PDFReader(BuildPdf(), new ReaderSetting { PdfOutlineMode = outlineMode }, ReaderTestHelper.Cache()));

        /// <summary>
        /// Paragraph texts are joined without separators, so a Contains check also finds words that
        /// span paragraph breaks.
        /// </summary>
        private static string TextOf(IChapter c) => string.Concat(c.Paragraphs.Select(p => p.Text));

        [Fact]
        public void OutlineModeMakesANestedChapterPerBookmarkWithOnlyItsOwnSection()
        {
            var tree = Read(true).ChapterTree;

            Assert.Equal("Test Book", tree.Name);
            // Text before the first bookmark gets a leading chapter of its own, named 前段.
            Assert.Equal(new[] { "前段", "Chapter One", "Chapter Two" }, tree.Children.Select(c => c.Name));
            Assert.Equal("Preface words", TextOf(tree.Children[0]).Trim());
            var one = tree.Children[1];
            Assert.Equal(new[] { "Section One One", "Section One Two" }, one.Children.Select(c => c.Name));
            Assert.Equal(1, one.Children[0].Level);
            Assert.Contains("alpha", TextOf(one));
            // beta text lies below Section One One's top on page 1, so it belongs to the section
            // and not to its parent.
            Assert.DoesNotContain("beta", TextOf(one));
            Assert.Contains("beta", TextOf(one.Children[0]));
            // The section of a last child ends where its parent's next sibling begins.
            Assert.Contains("gamma", TextOf(one.Children[1]));
            Assert.DoesNotContain("delta", TextOf(one.Children[1]));
            Assert.Contains("delta", TextOf(tree.Children[2]));
        }

        [Fact]
        public void WithoutOutlineModeEachPageIsAChapterAndTheInformationIsRead()
        {
            var package = Read(false);

            Assert.Equal("Test Book", package.ChapterTree.Name);
            // Page chapters are named ページ plus the page number counted from 1, and the tree's name
            // still comes from the document information title.
            Assert.Equal(new[] { "ページ1", "ページ2", "ページ3" }, package.ChapterTree.Children.Select(c => c.Name));
            Assert.Contains("gamma", TextOf(package.ChapterTree.Children[1]));
            // The Author entry of the document information becomes a property named Author.
            Assert.Contains(package.Properties, p => p.Name == "Author" && p.Value == "Taro");
        }
    }
}
