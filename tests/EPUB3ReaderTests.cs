/*
 * Builds a small EPUB 3 zip on disk and checks what the selected reader makes of it: the chapter
 * tree taken from the nav toc, the paragraphs under each entry, ruby pairs and package metadata.
 * CreateEpub writes the container, the OPF, the nav and two content documents. Each test varies
 * the toc, the bodies, the metadata or the nav properties. It then passes the path through
 * ReaderSelector.Select and reads the package synchronously with ReaderTestHelper.Read. Every zip
 * goes into a new folder of its own, so the tests share no files.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.MetaData;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class EPUB3ReaderTests
    {
        /// <summary>
        /// Its full-path must match the OPF entry name that CreateEpub writes, OEBPS/content.opf,
        /// or the package cannot be found.
        /// </summary>
        internal const string Container =
            "<?xml version=\"1.0\"?><container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\">" +
            "<rootfiles><rootfile full-path=\"OEBPS/content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>";

        /// <summary>
        /// 第一部 (c1) holds 第一章 (c2#a), which holds 第一節 (c2#第一節-はじめ, an id that is not ASCII,
        /// as pandoc makes from Japanese headings): a nested table of contents, unless another toc is given.
        /// c1's body begins with a line break before its id element, as pandoc writes it.
        /// The bodies of c1 and c2, more metadata and the nav item's properties may be given.
        /// </summary>
        private static string CreateEpub(string toc = "<li><a href=\"c1.xhtml\">第一部</a><ol><li><a href=\"c2.xhtml#a\">第一章</a>" +
            "<ol><li><a href=\"c2.xhtml#第一節-はじめ\">第一節</a></li></ol></li></ol></li>",
            string c1Body = "\n<section id=\"p\"><h1>第一部</h1></section>",
            string c2Body = "<h2 id=\"a\">第一章</h2><p id=\"p1\">はじめ。</p><h3 id=\"第一節-はじめ\">第一節</h3><p><ruby>漢字<rt>かんじ</rt></ruby>です。</p>",
            string meta = "", string navProperties = "nav")
        {
            // Manifest hrefs are relative to the OPF's folder, so nav.xhtml means OEBPS/nav.xhtml.
            // The spine lists c1 before c2, which gives the reading order. navProperties is
            // written verbatim into the properties attribute, so a space-separated list such as
            // "scripted nav" can be tried.
            var opf = "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"3.0\" unique-identifier=\"id\">" +
                "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>本</dc:title><dc:creator>著者</dc:creator>" + meta + "</metadata>" +
                "<manifest><item id=\"nav\" href=\"nav.xhtml\" media-type=\"application/xhtml+xml\" properties=\"" + navProperties + "\"/>" +
                "<item id=\"c1\" href=\"c1.xhtml\" media-type=\"application/xhtml+xml\"/><item id=\"c2\" href=\"c2.xhtml\" media-type=\"application/xhtml+xml\"/></manifest>" +
                "<spine><itemref idref=\"c1\"/><itemref idref=\"c2\"/></spine></package>";
            // The toc's outer ol wraps whatever li entries are passed, so those entries form the
            // nav's top level.
            var nav = "<html xmlns=\"http://www.w3.org/1999/xhtml\" xmlns:epub=\"http://www.idpf.org/2007/ops\"><head><title>目次</title></head><body>" +
                "<nav epub:type=\"toc\"><ol>" + toc + "</ol></nav></body></html>";
            // The two content documents have different titles. The title of c2, 本文, is what its
            // chapter is expected to take when no linked toc entry names it.
            var c1 = "<html><head><title>扉</title></head><body>" + c1Body + "</body></html>";
            var c2 = "<html><head><title>本文</title></head><body>" + c2Body + "</body></html>";
            // Entries are written in the listed order, with mimetype first.
            return ReaderTestHelper.WriteZip(Path.Combine(ReaderTestHelper.NewFolder(), "本.epub"),
                ("mimetype", "application/epub+zip"), ("META-INF/container.xml", Container), ("OEBPS/content.opf", opf),
                ("OEBPS/nav.xhtml", nav), ("OEBPS/c1.xhtml", c1), ("OEBPS/c2.xhtml", c2));
        }

        [Fact]
        public void ReadsNestedNavigationIntoChapters()
        {
            // Reading mode turns <ruby>漢字<rt>かんじ</rt></ruby>です。 into かんじです。 in the paragraph text.
            // The ruby list still pairs 漢字 with かんじ.
            var setting = new ReaderSetting { EPUB3RubyMode = EPUB3RubyMode.Reading };

            var doc = ReaderTestHelper.Read(new ReaderSelector(setting, ReaderTestHelper.Cache()).Select(CreateEpub()));

            var chapters = doc.ChapterTree.Children;
            Assert.Equal("本", doc.ChapterTree.Name);
            // The toc nests 第一章 under 第一部, but the expected tree puts 第一章 beside 第一部 at the top.
            // Only 第一節 stays nested, under 第一章.
            Assert.Equal(new[] { "第一部", "第一章" }, chapters.Select(c => c.Name));
            // The line break before c1's section must not become an empty paragraph: only the
            // heading text is expected.
            Assert.Equal(new[] { "第一部" }, chapters[0].Paragraphs.Select(p => p.Text));
            Assert.Equal(new[] { "第一章", "はじめ。" }, chapters[1].Paragraphs.Select(p => p.Text));
            // Single also asserts that 第一節 is 第一章's only child. The non-ASCII fragment must match
            // the h3 id for the section to get its own paragraphs.
            var section = chapters[1].Children.Single();
            Assert.Equal(new[] { "第一節", "かんじです。" }, section.Paragraphs.Select(p => p.Text));
            // a nested entry is one level below its parent
            Assert.Equal(0, chapters[0].Level);
            Assert.Equal(chapters[1].Level + 1, section.Level);
            Assert.Equal(("漢字", "かんじ"), (doc.Rubies.Single().Word, doc.Rubies.Single().Reading));
            // dc:creator in the OPF metadata becomes a property of type DcCreator.
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.DcCreator && p.Value == "著者");
        }

        [Fact]
        public void LabelOnlyEntryTakesNoLinkFromTheEntriesItHolds()
        {
            // The first entry is a span with no link, and it holds two linked entries that both
            // point into c2.
            var toc = "<li><span>第一部</span><ol><li><a href=\"c2.xhtml#a\">第一章</a></li><li><a href=\"c2.xhtml#第一節-はじめ\">第一節</a></li></ol></li>";

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreateEpub(toc)));

            // the label points nowhere, so c2's chapter takes its document's title and holds both entries
            var chapter = doc.ChapterTree.Children[1];
            Assert.Equal("本文", chapter.Name);
            Assert.Equal(new[] { "第一章", "第一節" }, chapter.Children.Select(c => c.Name));
        }

        [Fact]
        public void ReadsTextOutsideIdsAndSiblingEntriesIntoOneDocument()
        {
            // まえがき is a bare li with neither link nor span. 第一章 and 第二章 are siblings that both
            // point into c2.
            var toc = "<li>まえがき</li><li><a href=\"c1.xhtml\">第一部</a></li><li><a href=\"c2.xhtml#a\">第一章</a></li><li><a href=\"c2.xhtml#b\">第二章</a></li>";
            // 序。 comes before the first id, and the img has only alt text.
            var c2Body = "<p>序。</p><h2 id=\"a\">第一章</h2><p>図<img alt=\"図一\"/></p><h2 id=\"b\">第二章</h2>";

            // c1's body, 表紙。, has no element with an id at all.
            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreateEpub(toc, "表紙。", c2Body)));

            var chapters = doc.ChapterTree.Children;
            // A document without ids becomes one chapter whose paragraph is its whole body.
            Assert.Equal(new[] { "表紙。" }, chapters[0].Paragraphs.Select(p => p.Text));
            // Sibling entries that point into the same document become children of one chapter for
            // that document.
            Assert.Equal(new[] { "第一章", "第二章" }, chapters[1].Children.Select(c => c.Name));
            // Text before id a is kept in the first entry's section rather than dropped. The image
            // adds its alt text, so 図 followed by 図一 gives 図図一.
            Assert.Equal(new[] { "序。", "第一章", "図図一" }, chapters[1].Children[0].Paragraphs.Select(p => p.Text));
        }

        [Fact]
        public void ReadsMetaPropertiesAndANavItemWithSeveralProperties()
        {
            // The meta uses a property attribute instead of a name, and the nav item's properties
            // hold two tokens.
            var epub = CreateEpub(meta: "<meta property=\"dcterms:modified\">2020-01-01T00:00:00Z</meta>", navProperties: "scripted nav");

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(epub));

            // The nav is still found when its properties hold several tokens, so the chapters are
            // the same as with the default nav.
            Assert.Equal(new[] { "第一部", "第一章" }, doc.ChapterTree.Children.Select(c => c.Name));
            // The meta's property attribute becomes the property name, and its text becomes the
            // value.
            Assert.Contains(doc.Properties, p => p.Name == "dcterms:modified" && p.Value == "2020-01-01T00:00:00Z");
        }
    }
}
