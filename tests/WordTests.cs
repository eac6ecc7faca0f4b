/*
 * Tests the Word document reader and the writers chosen by file extension. Docx files are built
 * with the Open XML SDK and read into a chapter tree, checking nesting, text, images, rubies and
 * properties under both reader flags. The docx contains heading styles carrying outline levels, a
 * ruby run, an embedded picture, a table and hand-written core properties. Chapter trees are also
 * saved as docx and txt and read back, to check that text, levels, tables and images survive and
 * that an unsupported extension gets no writer. Every file goes into a fresh folder whose name
 * holds a space.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Word;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using PIC = DocumentFormat.OpenXml.Drawing.Pictures;
using W = DocumentFormat.OpenXml.Wordprocessing;
using WP = DocumentFormat.OpenXml.Drawing.Wordprocessing;

namespace Cydevex.Tests
{
    /// <summary>
    /// Docx reading, docx writing and txt writing.
    /// </summary>
    public class WordTests
    {
        // 2x2 PNG
        static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAIAAAACCAIAAAD91JpzAAAAEUlEQVR4nGP4z8AARAxg8j8AG/ID/fPnS7EAAAAASUVORK5CYII=");

        // 空白を含むフォルダ
        static string NewFolder() => Directory.CreateDirectory(Path.Combine(ReaderTestHelper.NewFolder(), "word files")).FullName;

        /// <summary>
        /// tableAsTable makes each table its own chapter instead of paragraphs of the chapter
        /// before it; replaceRuby puts the reading in place of the ruby base text.
        /// </summary>
        static Task<DocumentPackage> ReadDocx(string path, bool tableAsTable, bool replaceRuby) =>
            new DocxReader(path, new ReaderSetting() { DocxTableAsTable = tableAsTable, DocxReplaceRuby = replaceRuby },
                ReaderTestHelper.Cache()).Read(CancellationToken.None);

        /// <summary>
        /// The paragraph properties come first, as the Word schema orders them, followed by the
        /// given runs.
        /// </summary>
        static W.Paragraph Para(string style, params OpenXmlElement[] runs) =>
            new W.Paragraph(new[] { new W.ParagraphProperties(new W.ParagraphStyleId() { Val = style }) }.Concat(runs));

        static W.Run Run(string text) => new W.Run(new W.Text(text));

        /// <summary>
        /// The outline level is what marks a paragraph of this style as a heading: 0 for style "1"
        /// and 1 for style "2", read back as chapter levels 0 and 1.
        /// </summary>
        static W.Style HeadingStyle(string id, int level) =>
            new W.Style(new W.StyleName() { Val = "heading " + id },
                new W.StyleParagraphProperties(new W.OutlineLevel() { Val = level })) { Type = W.StyleValues.Paragraph, StyleId = id };

        /// <summary>
        /// Builds an inline picture 9525 EMU square, which is one pixel at 96 dpi (914400 EMU an
        /// inch). Embed must be the relationship id of an image part of the main part.
        /// </summary>
        static W.Run Picture(string id) =>
            new W.Run(new W.Drawing(new WP.Inline(new WP.Extent() { Cx = 9525, Cy = 9525 }, new WP.DocProperties() { Id = 1U, Name = "p" },
                new A.Graphic(new A.GraphicData(new PIC.Picture(
                    new PIC.NonVisualPictureProperties(new PIC.NonVisualDrawingProperties() { Id = 0U, Name = "p" }, new PIC.NonVisualPictureDrawingProperties()),
                    new PIC.BlipFill(new A.Blip() { Embed = id }), new PIC.ShapeProperties())) { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" }))));

        /// <summary>
        /// 見出し2段、本文（ルビと画像）、表、core property の文書
        /// </summary>
        static string CreateDocx()
        {
            var path = Path.Combine(NewFolder(), "文書.docx");
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                var main = doc.AddMainDocumentPart();
                // Style ids "1" and "2" are the headings; "a" is the body style used by every
                // other paragraph, including those in the table cells.
                main.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(
                    new W.Style(new W.StyleName() { Val = "Normal" }) { Type = W.StyleValues.Paragraph, StyleId = "a" },
                    HeadingStyle("1", 0), HeadingStyle("2", 1));
                var image = main.AddImagePart(ImagePartType.Png);
                image.FeedData(new MemoryStream(Png));
                // The ruby base 漢字 carries the reading かんじ; without ruby replacement the base is
                // the text read, and with it the reading is.
                var ruby = new W.Run(new W.Ruby(new W.RubyProperties(),
                    new W.RubyContent(Run("かんじ")), new W.RubyBase(Run("漢字"))));
                var cells = new[] { "A", "B", "C", "D" }.Select(t => new W.TableCell(Para("a", Run(t)))).ToArray();
                // Body order is a level-0 heading, its body text with ruby and picture, a level-1
                // heading, its body, then a 2x2 table after the last heading.
                main.Document = new W.Document(new W.Body(
                    Para("1", Run("第一章")),
                    Para("a", Run("本文"), ruby, Picture(main.GetIdOfPart(image))),
                    Para("2", Run("第一節")),
                    Para("a", Run("節の本文")),
                    new W.Table(new W.TableRow(cells[0], cells[1]), new W.TableRow(cells[2], cells[3]))));
                // The core properties part is written as raw XML holding only keywords, which the
                // reader must report as a CorePropertyKeywords property.
                using (var w = new StreamWriter(doc.AddCoreFilePropertiesPart().GetStream()))
                {
                    w.Write("<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\">" +
                        "<cp:keywords>語</cp:keywords></cp:coreProperties>");
                }
            }
            return path;
        }

        static Contents Line(string text, Uri image = null)
        {
            var c = new Contents();
            c.AppendText(text);
            c.AppendImage(image);
            return c;
        }

        /// <summary>
        /// 見出し2段、画像（パスに空白）、表の章の木
        /// </summary>
        static ChapterTree CreateTree(string folder)
        {
            var image = Path.Combine(folder, "画像 1.png");
            File.WriteAllBytes(image, Png);
            // Each chapter's first paragraph holds its heading text, the same shape the docx
            // reader produces in DocxIsReadIntoNestedChapters.
            var c1 = new DocumentChapter() { Name = "第一章", Level = 0, HasParagraphs = true, Paragraphs = new Paragraphs(new[] { Line("第一章"), Line("本文です。", new Uri(image)) }) };
            c1.Children.Add(new DocumentChapter() { Name = "第一節", Level = 1, HasParagraphs = true, Paragraphs = new Paragraphs(new[] { Line("第一節"), Line("節の本文。") }) });
            // A level-0 chapter holding only a 2x2 table, a sibling of the first chapter.
            var table = new DocumentChapter() { Name = "表", Level = 0, HasTables = true, Table = new Table(new[] {
                new TableRow(new[] { Line("A"), Line("B") }, 0), new TableRow(new[] { Line("C"), Line("D") }, 1) }) };
            var tree = new ChapterTree() { Name = "本" };
            tree.Children.Add(c1);
            tree.Children.Add(table);
            return tree;
        }

        /// <summary>
        /// WriterSelector picks the writer from the file extension; no properties and no rubies are
        /// passed.
        /// </summary>
        static async Task<string> Save(ChapterTree tree, string path)
        {
            await new WriterSelector().Select(path).Save(path, tree, new List<Property>(), new List<RubyInfo>(), null);
            return path;
        }

        [Fact]
        public async Task DocxIsReadIntoNestedChapters()
        {
            var path = CreateDocx();

            // The root is named after the file. The table is not a chapter here, so the root has a
            // single child.
            var flow = await ReadDocx(path, false, false);
            Assert.Equal("文書.docx", flow.ChapterTree.Name);
            var c1 = Assert.Single(flow.ChapterTree.Children);
            Assert.Equal(("第一章", (int?)0), (c1.Name, c1.Level));
            var c2 = Assert.Single(c1.Children);
            Assert.Equal(("第一節", (int?)1), (c2.Name, c2.Level));
            // The ruby base text joins the body text; the picture adds no text but stays in the
            // same paragraph as an image content.
            Assert.Equal(new[] { "第一章", "本文漢字" }, c1.Paragraphs.Select(p => p.Text));
            var image = c1.Paragraphs[1].Single(c => c.ContentType == ContentType.Image).Image;
            Assert.Equal(Png, File.ReadAllBytes(image.LocalPath));
            // 表を章にしなければ、セルは段落として続く
            Assert.Equal(new[] { "第一節", "節の本文", "A", "B", "C", "D" }, c2.Paragraphs.Select(p => p.Text));
            Assert.Contains(flow.Rubies, r => r.Word == "漢字" && r.Reading == "かんじ");
            Assert.Contains(flow.Properties, p => p.Type == PropertyType.CorePropertyKeywords && p.Value == "語");

            // With both flags on, the table becomes a second top-level chapter and the ruby base
            // is replaced by its reading.
            var tables = (await ReadDocx(path, true, true)).ChapterTree;
            Assert.Equal(2, tables.Children.Count);
            Assert.Equal("本文かんじ", tables.Children[0].Paragraphs[1].Text);
            Assert.Equal(new[] { "第一節", "節の本文" }, tables.Children[0].Children[0].Paragraphs.Select(p => p.Text));
            var table = tables.Children[1];
            Assert.True(table.HasTables);
            Assert.Equal(new[] { "C", "D" }, table.Table[1].Select(c => c.Text));
        }

        [Fact]
        public async Task DocxWithoutCorePropertiesIsRead()
        {
            var path = Path.Combine(NewFolder(), "本文だけ.docx");
            using (var doc = WordprocessingDocument.Create(path, WordprocessingDocumentType.Document))
            {
                doc.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(Run("本文"))));
            }

            // A docx without a core properties part still reports the file name as a property
            // value.
            var flow = await ReadDocx(path, false, false);
            Assert.Equal("本文", Assert.Single(flow.ChapterTree.Children).Paragraphs.ToString());
            Assert.Contains(flow.Properties, p => p.Value == "本文だけ.docx");
        }

        [Fact]
        public async Task TreeIsSavedAsDocxAndReadBack()
        {
            var folder = NewFolder();
            // The file is read back with tables as tables, so the table chapter can be checked.
            var path = await Save(CreateTree(folder), Path.Combine(folder, "保存.docx"));

            var tree = (await ReadDocx(path, true, false)).ChapterTree;
            Assert.Equal(2, tree.Children.Count);
            var c1 = tree.Children[0];
            Assert.Equal(("第一章", (int?)0), (c1.Name, c1.Level));
            // Paragraphs.ToString joins the paragraph texts with nothing between them: "第一章" and
            // "本文です。" give "第一章本文です。".
            Assert.Equal("第一章本文です。", c1.Paragraphs.ToString());
            var image = c1.Paragraphs.SelectMany(p => p).Single(c => c.ContentType == ContentType.Image).Image;
            Assert.Equal(Png, File.ReadAllBytes(image.LocalPath));
            var c2 = Assert.Single(c1.Children);
            Assert.Equal(("第一節", (int?)1, "第一節節の本文。"), (c2.Name, c2.Level, c2.Paragraphs.ToString()));
            Assert.Equal(new[] { "A", "B", "C", "D" }, tree.Children[1].Table.SelectMany(r => r).Select(c => c.Text));
            // 2x2 ピクセル（96 dpi）は 1.5 pt
            using (var doc = WordprocessingDocument.Open(path, false))
            {
                // Two pixels at 9525 EMU each give 19050 EMU, so the writer sizes the picture from
                // its pixel size at 96 dpi.
                Assert.Equal(19050L, doc.MainDocumentPart.Document.Descendants<WP.Extent>().Single().Cx.Value);
            }
        }

        [Fact]
        public async Task FirstParagraphKeepsWhatFollowsTheHeading()
        {
            var folder = NewFolder();
            var image = new Uri(Path.Combine(folder, "画像 1.png"));
            File.WriteAllBytes(image.LocalPath, Png);
            var tree = new ChapterTree() { Name = "本" };
            // 複数行の見出しの後の画像と、画像だけの最初の段落
            tree.Children.Add(new DocumentChapter() { Name = "第一章", Level = 0, HasParagraphs = true, Paragraphs = new Paragraphs(new[] { Line("第一章\n本文", image), Line("続き") }) });
            // A chapter with an empty name whose first paragraph is only an image.
            tree.Children.Add(new DocumentChapter() { Name = "", Level = 0, HasParagraphs = true, Paragraphs = new Paragraphs(new[] { Line("", image), Line("二章") }) });
            var path = await Save(tree, Path.Combine(folder, "保存.docx"));

            var read = (await ReadDocx(path, false, false)).ChapterTree;
            // The joined text of all chapters must keep every line, including the text after the
            // heading's line break and the text of the unnamed chapter.
            Assert.Equal("第一章本文続き二章", string.Concat(read.GetAllChapters().Select(c => c.Paragraphs.ToString())));
            // Both images, the one after the multi-line heading and the one in the image-only
            // paragraph, must be written and read back.
            Assert.Equal(2, read.GetAllChapters().SelectMany(c => c.Paragraphs).SelectMany(p => p).Count(c => c.ContentType == ContentType.Image));
        }

        [Fact]
        public async Task TreeIsSavedAsTextAndReadBack()
        {
            var folder = NewFolder();
            // The txt writer flattens the tree into lines: headings, body lines and each table
            // cell. The text reader returns them as one chapter.
            var path = await Save(CreateTree(folder), Path.Combine(folder, "保存.txt"));

            var read = await new Cydevex.JukeDoX.Documents.Texts.Text.TextReader(path, new ReaderSetting(),
                ReaderTestHelper.Cache()).Read(CancellationToken.None);
            var lines = new[] { "第一章", "本文です。", "第一節", "節の本文。", "A", "B", "C", "D" };
            Assert.Equal(string.Join(Environment.NewLine, lines), Assert.Single(read.ChapterTree.Children).Paragraphs.ToString());
            // 保存できる形式でなければ、書き手はない
            Assert.Null(new WriterSelector().Select(Path.Combine(folder, "保存.pdf")));
        }
    }
}
