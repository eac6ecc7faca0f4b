/*
 * Tests the xlsx reader, which turns each sheet into a level-0 chapter named after the sheet,
 * holding a table of cells. The first workbook has a dimension element, a shared string with a
 * phonetic reading, a one-cell picture anchor and core properties. The second has no dimension or
 * core properties, an inline rich string and a two-cell anchor. The tests check table size, cell
 * text, which cell each image lands in, rubies, properties, and that the cached copy of the file
 * is released after reading.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.MetaData;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;

namespace Cydevex.Tests
{
    public class XlsxReaderTests
    {
        /// <summary>
        /// A sheet with a ruby word in A1 (shared string with a phonetic run), 7 in B2, and a
        /// picture anchored on the one empty cell A2.
        /// </summary>
        private static string CreateXlsx()
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "表.xlsx");
            using (var doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var wb = doc.AddWorkbookPart();
                var sst = wb.AddNewPart<SharedStringTablePart>();
                // The phonetic run covers base characters 0 to 2 of 漢字, so the whole word gets the
                // reading かんじ.
                sst.SharedStringTable = new SharedStringTable(new SharedStringItem(
                    new Text("漢字"), new PhoneticRun(new Text("かんじ")) { BaseTextStartIndex = 0, EndingBaseIndex = 2 }));
                var ws = wb.AddNewPart<WorksheetPart>();
                var drawing = ws.AddNewPart<DrawingsPart>();
                // Each workbook uses distinct image bytes, so the tests can tell which picture a
                // cell received.
                var image = drawing.AddImagePart(ImagePartType.Png);
                image.FeedData(new MemoryStream(new byte[] { 1, 2, 3 }));
                // Marker column and row ids are zero-based, so column 0, row 1 is A2.
                drawing.WorksheetDrawing = new Xdr.WorksheetDrawing(new Xdr.OneCellAnchor(
                    new Xdr.FromMarker(new Xdr.ColumnId("0"), new Xdr.ColumnOffset("0"), new Xdr.RowId("1"), new Xdr.RowOffset("0")),
                    new Xdr.Extent { Cx = 100, Cy = 100 },
                    Picture(drawing, image),
                    new Xdr.ClientData()));
                ws.Worksheet = new Worksheet(
                    new SheetDimension { Reference = "A1:B2" },
                    new SheetData(new Row(new Cell { CellReference = "A1", DataType = CellValues.SharedString, ShowPhonetic = true, CellValue = new CellValue("0") }) { RowIndex = 1 },
                        new Row(new Cell { CellReference = "B2", CellValue = new CellValue("7") }) { RowIndex = 2 }),
                    new Drawing { Id = ws.GetIdOfPart(drawing) });
                wb.Workbook = new Workbook(new Sheets(new Sheet { Name = "名簿", SheetId = 1, Id = wb.GetIdOfPart(ws) }));
                // UTF8Encoding(false) writes the XML without a byte order mark.
                using (var w = new StreamWriter(doc.AddCoreFilePropertiesPart().GetStream(), new UTF8Encoding(false)))
                {
                    w.Write("<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" " +
                        "xmlns:dc=\"http://purl.org/dc/elements/1.1/\" xmlns:dcterms=\"http://purl.org/dc/terms/\"><dc:title>題</dc:title>" +
                        "<cp:keywords>鍵</cp:keywords><dcterms:modified>2020-01-02T00:00:00Z</dcterms:modified></cp:coreProperties>");
                }
            }
            return path;
        }

        private static Xdr.Picture Picture(DrawingsPart drawing, ImagePart image) => new Xdr.Picture(
            new Xdr.NonVisualPictureProperties(new Xdr.NonVisualDrawingProperties { Id = 2, Name = "図" }, new Xdr.NonVisualPictureDrawingProperties()),
            new Xdr.BlipFill(new A.Blip { Embed = drawing.GetIdOfPart(image) }),
            new Xdr.ShapeProperties());

        /// <summary>
        /// A sheet as generators write it: no dimension element and no core properties part; rich
        /// inline text "太字" in F7, and a picture whose two-cell anchor lies inside the empty cell B1.
        /// </summary>
        private static string CreateGeneratedXlsx()
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "出力.xlsx");
            using (var doc = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
            {
                var wb = doc.AddWorkbookPart();
                var ws = wb.AddNewPart<WorksheetPart>();
                var drawing = ws.AddNewPart<DrawingsPart>();
                var image = drawing.AddImagePart(ImagePartType.Png);
                image.FeedData(new MemoryStream(new byte[] { 4, 5, 6 }));
                // Both markers lie in column 1, row 0, with offsets from 10 to 90, so the picture
                // sits wholly inside B1 and spans no other cell.
                drawing.WorksheetDrawing = new Xdr.WorksheetDrawing(new Xdr.TwoCellAnchor(
                    new Xdr.FromMarker(new Xdr.ColumnId("1"), new Xdr.ColumnOffset("10"), new Xdr.RowId("0"), new Xdr.RowOffset("10")),
                    new Xdr.ToMarker(new Xdr.ColumnId("1"), new Xdr.ColumnOffset("90"), new Xdr.RowId("0"), new Xdr.RowOffset("90")),
                    Picture(drawing, image),
                    new Xdr.ClientData()));
                ws.Worksheet = new Worksheet(
                    new SheetData(new Row(new Cell { CellReference = "F7", DataType = CellValues.InlineString,
                        InlineString = new InlineString(new Run(new Text("太")), new Run(new RunProperties(new Bold()), new Text("字"))) }) { RowIndex = 7 }),
                    new Drawing { Id = ws.GetIdOfPart(drawing) });
                wb.Workbook = new Workbook(new Sheets(new Sheet { Name = "出力", SheetId = 1, Id = wb.GetIdOfPart(ws) }));
            }
            return path;
        }

        [Fact]
        public void ReadsSheetsAsTablesWithRubyImagesAndCoreProperties()
        {
            // XlsxReplaceRuby puts the reading into the cell text, while the word and reading pair
            // is still reported in Rubies.
            var setting = new ReaderSetting { XlsxReplaceRuby = true };
            // A named TempAppFolders is kept so the test can look into its read cache afterwards.
            var folders = new TempAppFolders();

            var doc = ReaderTestHelper.Read(new ReaderSelector(setting, new DocumentReadCacheService(folders)).Select(CreateXlsx()));

            var sheet = doc.ChapterTree.Children.Single();
            Assert.Equal("名簿", sheet.Name);
            Assert.Equal(0, sheet.Level);
            Assert.Equal(5, sheet.Table.Count);
            Assert.Equal("かんじ", sheet.Table[0][0].Text);
            Assert.Equal(("漢字", "かんじ"), (doc.Rubies.Single().Word, doc.Rubies.Single().Reading));
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.DcTitle && p.Value == "題");
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.CorePropertyKeywords && p.Value == "鍵");
            // Besides its value, the modified-date property carries a display description.
            Assert.Equal("更新日", doc.Properties.Single(p => p.Type == PropertyType.DcTermsMpdified).Description);
            // the one-cell anchor on A2 places its image in that cell only, though the cell has no data
            Assert.Equal("7", sheet.Table[1][1].Text);
            // Table[1][0] is A2 and Table[1][1] is B2: rows, then columns, both zero-based.
            var image = sheet.Table[1][0].Single(c => c.Image != null).Image;
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(image.LocalPath));
            Assert.DoesNotContain(sheet.Table[1][1], c => c.Image != null);
            // the copy that was read is released: it opens for exclusive writing
            var copy = Directory.GetFiles(Path.Combine(folders.TempFolder, "readcache", "copy"), "*.xlsx", SearchOption.AllDirectories).Single();
            // Opening with FileShare.None throws while any other handle is open, so this passes
            // only if the reader has closed the copy.
            File.Open(copy, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void ReadsAGeneratedSheetSizedByItsCellsWithRichInlineTextAndAPictureInsideOneCell()
        {
            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreateGeneratedXlsx()));

            var sheet = doc.ChapterTree.Children.Single();
            // Without a dimension element the table is sized by its cells: F7 is in the seventh
            // row, so there are seven rows.
            Assert.Equal(7, sheet.Table.Count);
            // Row 6, column 5, both zero-based, is F7; its two runs read as one text.
            Assert.Equal("太字", sheet.Table[6][5].Text);
            var image = sheet.Table[0][1].Single(c => c.Image != null).Image;
            Assert.Equal(new byte[] { 4, 5, 6 }, File.ReadAllBytes(image.LocalPath));
            // The workbook has no core properties part, so no title property is reported.
            Assert.DoesNotContain(doc.Properties, p => p.Type == PropertyType.DcTitle);
        }
    }
}
