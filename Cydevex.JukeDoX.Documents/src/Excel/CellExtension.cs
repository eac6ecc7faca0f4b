/*
 * Turns an OpenXML spreadsheet cell into display text by dispatching on its declared data type.
 * Shared-string indexes are resolved through the XlsxSharedStringTable, and cells flagged to show
 * phonetics can optionally get ruby-replaced text. IsRubyCell and GetRubyRefers are also used on
 * their own to find which shared strings carry ruby. GetPosition supplies the grid coordinates
 * used by the table reader.
 */
using System;
using System.Drawing;
using System.Linq;
using DocumentFormat.OpenXml.Spreadsheet;

namespace Cydevex.JukeDoX.Documents.Excel
{
    internal static class CellExtension
    {
        /// <summary>
        /// セル値取得
        /// </summary>
        public static string GetValue(this Cell cell, XlsxSharedStringTable sst, bool replaceRuby)
        {
            // A null cell and a null string table both give an empty string rather than throwing;
            // the table is checked even for data types that never use it.
            if (cell == null)
            {
                return string.Empty;
            }

            if (sst == null)
            {
                return string.Empty;
            }

            var dataType = cell.DataType;
            // Cells with no declared data type go to GetDefaultCellValue, which also tolerates a
            // missing value element.
            if (dataType != null && dataType.HasValue)
            {
                switch (dataType.Value)
                {
                    case CellValues.Boolean:
                        return GetBoolCellValue(cell);
                    case CellValues.Number:
                        return GetNumberCellValue(cell);
                    case CellValues.Error:
                        return GetErrorCellValue(cell);
                    case CellValues.SharedString:
                        return GetSharedStringCellValue(cell, sst, replaceRuby);
                    case CellValues.String:
                        return GetStringCellValue(cell);
                    case CellValues.InlineString:
                        return GetInlineStringCellValue(cell);
                    case CellValues.Date:
                        return GetDateCellValue(cell);
                    default:
                        return GetDefaultCellValue(cell);
                }
            }
            else
            {
                return GetDefaultCellValue(cell);
            }
        }

        /// <summary>
        /// OOXMLから取得したセルの位置情報をExcelの位置情報へ変換する
        /// </summary>
        public static Point GetPosition(this Cell c)
        {
            return ExcelUtil.ToExcelPosition(c.CellReference.Value);
        }

        private static string GetBoolCellValue(Cell c)
        {
            // Only the exact text "1" counts as true; bool.ToString yields "True" or "False", so
            // "0" becomes "False".
            return (c.CellValue.Text == "1").ToString();
        }

        private static string GetDateCellValue(Cell c)
        {
            return c.CellValue.Text ?? string.Empty;
        }

        private static string GetDefaultCellValue(Cell c)
        {
            return c.CellValue?.Text ?? string.Empty;
        }

        private static string GetErrorCellValue(Cell c)
        {
            return c.CellValue.Text ?? string.Empty;
        }

        private static string GetInlineStringCellValue(Cell c)
        {
            // Joins the inner text of the direct Text and Run children only; any other child
            // element type is left out of the result.
            return string.Concat(c.InlineString.Elements().Where(e => e is Text || e is Run).Select(e => e.InnerText));
        }

        private static string GetNumberCellValue(Cell c)
        {
            return c.CellValue.Text ?? string.Empty;
        }

        private static string GetSharedStringCellValue(Cell c, XlsxSharedStringTable sst, bool replaceRuby)
        {
            // The cell value holds an index into the shared string table, e.g. "3" reads entry 3;
            // a null entry gives an empty string.
            var index = Int32.Parse(c.CellValue.Text);
            if (replaceRuby)
            {
                // Replaced text is used only when the setting asks for it and the cell itself is a
                // shared-string cell with ShowPhonetic set to true.
                if (IsRubyCell(c))
                {
                    return sst[index]?.GetReplacedText() ?? string.Empty;
                }
                else
                {
                    return sst[index]?.GetText() ?? string.Empty;
                }
            }
            else
            {
                return sst[index]?.GetText() ?? string.Empty;
            }
        }

        /// <summary>
        /// ルビかどうか
        /// </summary>
        public static bool IsRubyCell(this Cell c)
        {
            // Any exception while reading the attributes is treated as not ruby.
            try
            {
                if (c.DataType != null &&
                    c.DataType.HasValue &&
                    c.DataType.Value == CellValues.SharedString &&
                    c.ShowPhonetic != null &&
                    c.ShowPhonetic.HasValue)
                {
                    // SST And Ruby
                    return c.ShowPhonetic;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string GetStringCellValue(Cell c)
        {
            return c.CellValue.Text ?? string.Empty;
        }

        /// <summary>
        /// Returns the shared string index held in the cell, or -1 when the value is absent or not
        /// an integer, which XlsxRubyReader then skips.
        /// </summary>
        public static int GetRubyRefers(this Cell c)
        {
            try
            {
                return Int32.Parse(c.CellValue.Text);
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
