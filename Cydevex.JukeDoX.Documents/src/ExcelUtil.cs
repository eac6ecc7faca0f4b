/*
 * Converts between zero-based column and row numbers and spreadsheet cell references such as "B3".
 * ToExcelPosition splits a reference with two regular expressions. It turns the leading letters
 * into a column index through ToIntIndex and the trailing digits into a row index, and returns a
 * Point with X as the column and Y as the row.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cydevex.JukeDoX.Documents
{
    public static class ExcelUtil
    {
        public static string ToExcelColumn(int index)
        {
            if (index < 0)
                throw new ArgumentException();

            string ec = string.Empty;
            do
            {
                // Letters count in base 26 with no zero digit, so one is subtracted after each
                // division: index 27 gives 'B' (27 % 26 = 1), then index 0 gives 'A', then -1 ends
                // the loop, giving "AB".
                ec = Convert.ToChar((index % 26) + 65) + ec;
                index = (index / 26) - 1;
            } while (index > -1);
            return ec;
        }

        public static Point ToExcelPosition(string excelpos)
        {
            if (string.IsNullOrWhiteSpace(excelpos))
                throw new ArgumentException();

            var scol = GetColumnName(excelpos);
            var rcol = GetRowName(excelpos);
            var c = ToIntIndex(scol);
            // Row digits are one-based, so "3" becomes row 2.
            var r = int.Parse(rcol) - 1;
            return new Point(c, r);
        }


        public static int ToIntIndex(string excelIndex)
        {
            if (string.IsNullOrWhiteSpace(excelIndex))
                throw new ArgumentException();

            char[] cs = excelIndex.ToCharArray();
            if (!cs.All(c => 'A' <= c && c <= 'Z'))
                throw new ArgumentException();

            int result = 0;
            int multiple = 0;
            foreach (var c in Enumerable.Reverse(cs))
            {
                int digit = (c - 'A' + 1) * (int)Math.Pow(26, multiple);
                result += digit;
                multiple++;
            }
            // Each letter counts 1 to 26 times a power of 26, so "AB" sums 2 + 26 = 28, and
            // subtracting one gives 27, the inverse of ToExcelColumn.
            return result - 1;
        }

        static string GetColumnName(string cellName)
        {
            var regex = new System.Text.RegularExpressions.Regex(@"^[A-Za-z]+");
            return regex.Match(cellName).Value;
        }

        static string GetRowName(string cellName)
        {
            var regex = new System.Text.RegularExpressions.Regex(@"\d+$");
            return regex.Match(cellName).Value;
        }
    }
}
