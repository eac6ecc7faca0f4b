/*
 * Builds one table chapter from a worksheet by laying every cell into a fixed grid of rows and
 * columns. The grid size comes from the sheet's dimension reference, or else from the highest cell
 * position, and is then raised to the setting's minimum row and column counts. Rows and cells
 * absent from the XML are filled with empty contents. Every position, present or not, is given the
 * images that XlsxImageReader reports for it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.JukeDoX.Documents.Chapter;
using Table = Cydevex.JukeDoX.Documents.Chapter.Table;

namespace Cydevex.JukeDoX.Documents.Excel.Chapter
{
    /// <summary>
    /// 表形式の解析
    /// </summary>
    internal class TableReader
    {
        private readonly string name;
        private readonly IXlsxReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;
        private readonly XlsxSharedStringTable sst;
        private readonly WorksheetPart wspart;
        private readonly Point dem;
        private readonly int ccount;
        private readonly int rcount;
        private readonly XlsxImageReader image;

        public TableReader(string name, WorksheetPart wspart, XlsxSharedStringTable sst, IXlsxReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.name = name;
            this.wspart = wspart;
            this.sst = sst;
            this.setting = setting;
            this.readcache = readcache;
            // ccount and rcount add one to the largest position: a dimension whose end corner
            // gives X 3 and Y 9, with MinColumnCount 5 and MinRowCount 2, yields 5 columns and 10
            // rows.
            this.dem = GetDemension(wspart);
            this.ccount = Math.Max(dem.X + 1, setting.MinColumnCount);
            this.rcount = Math.Max(dem.Y + 1, setting.MinRowCount);
            this.image = new XlsxImageReader(wspart, setting, this.readcache);
        }

        // 矩形を取得する
        private static Point GetDemension(WorksheetPart wspart)
        {
            // 範囲の要素がなければセルの位置から求める
            if (wspart.Worksheet.SheetDimension == null)
            {
                // Without a dimension element, the maximum X and Y over all cells are used; an
                // empty sheet falls back to (0, 0) through DefaultIfEmpty.
                var ps = wspart.Worksheet.Descendants<Cell>().Select(c => c.GetPosition()).ToList();
                return new Point(ps.Select(p => p.X).DefaultIfEmpty(0).Max(), ps.Select(p => p.Y).DefaultIfEmpty(0).Max());
            }
            // Only the end corner of the range matters: "A1:D10" gives "D10", and a reference
            // without a colon is used as is.
            return ExcelUtil.ToExcelPosition(wspart.Worksheet.SheetDimension.Reference.Value.Split(':').Last());
        }

        /// <summary>
        /// 構造取得
        /// </summary>
        public IChapter Read()
        {
            return new DocumentChapter()
            {
                HasParagraphs = false,
                HasTables = true,
                Name = name.GetFirstLine().Trim(),
                Level = 0,
                Paragraphs = null,
                Table = new Table(GetTable().ToList()),
            };
        }

        // シートデータのテーブル取得
        private IEnumerable<TableRow> GetTable()
        {
            // RowIndex is one-based, so row 1 gets key 0; ToDictionary throws if two rows share an
            // index.
            var rows = wspart.Worksheet.GetFirstChild<SheetData>().Elements<Row>()
                .ToDictionary(r => (int)r.RowIndex.Value - 1);
            for (int i = 0; i < this.rcount; i++)
            {
                yield return GetRow(i, rows);
            }
        }

        // 行取得
        private TableRow GetRow(int y, Dictionary<int, Row> rows)
        {
            Row row = null;
            if (rows.TryGetValue(y, out row))
            {
                return new TableRow(CreateRow(y, row).ToList(), y);
            }
            else
            {
                return new TableRow(CreateEmptyRow(y), y);
            }
        }

        // 行作成
        private IEnumerable<Contents> CreateRow(int y, Row row)
        {
            // Cells are keyed by column; two cells with the same column in one row would make
            // ToDictionary throw.
            var cells = row.Elements<Cell>().ToDictionary(c => c.GetPosition().X);
            for (int i = 0; i < this.ccount; i++)
            {
                yield return GetCell(i, y, cells);
            }
        }

        /// <summary>
        /// 空行
        /// </summary>
        private IList<Contents> CreateEmptyRow(int y)
        {
            return Enumerable.Range(0, ccount).Select(x => CreateEmptyCell(x, y)).ToList();
        }

        // セル取得
        private Contents GetCell(int col, int row, Dictionary<int, Cell> cells)
        {
            Cell cell = null;
            if (cells.TryGetValue(col, out cell))
            {
                return CreateCell(col, row, cells[col]);
            }
            else
            {
                return CreateEmptyCell(col, row);
            }
        }

        // セル作成
        private Contents CreateCell(int col, int row, Cell cell)
        {
            var content = new Contents();
            var text = cell.GetValue(this.sst, this.setting.XlsxReplaceRuby);
            var images = this.image.GetImages(col, row);
            content.AppendText(new[] { text });
            content.AppendImage(images.ToArray());
            return content;
        }

        // 空セル
        private Contents CreateEmptyCell(int col, int row)
        {
            var content = new Contents();
            // Empty positions still query the image reader, so any image it reports for a blank
            // cell is kept.
            content.AppendImage(this.image.GetImages(col, row).ToArray());
            return content;
        }
    }
}
