/*
 * Reads the workbook's shared string table and extracts the phonetic readings attached to its
 * items. Extension methods on phonetic runs map each run's base-index range onto the item's
 * visible text, which is built only from its text and rich-text runs, and form word-and-reading
 * pairs from it. XlsxSharedStringTable wraps the item list with index access and collects those
 * pairs across all items.
 */
namespace Cydevex.JukeDoX.Documents.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;
    using Cydevex.JukeDoX.Documents.Ruby;
    using _PhoneticRun = DocumentFormat.OpenXml.Spreadsheet.PhoneticRun;
    using _SharedStringItem = DocumentFormat.OpenXml.Spreadsheet.SharedStringItem;
    using _SharedStringTable = DocumentFormat.OpenXml.Spreadsheet.SharedStringTable;
    using _Text = DocumentFormat.OpenXml.Spreadsheet.Text;
    using Tuple = System.Tuple;
    using _Run = DocumentFormat.OpenXml.Spreadsheet.Run;
    using _Spreadsheet = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument;

    static class PhoneticRunExtension
    {
        internal static RubyInfo CreateRubyInfo(this _PhoneticRun pr, string orig)
        {
            var range = GetRubyRange(pr);
            try
            {
                // The run's start index and length cut the word out of the visible text; a range
                // outside that text throws, and the pair is dropped as null.
                var word = orig.Substring(range.Item1, range.Item2);
                var reading = pr.InnerText;
                return new RubyInfo { Word = word, Reading = reading };
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal static Tuple<int, int> GetRubyRange(this _PhoneticRun pr)
        {
            var index = (int)pr.BaseTextStartIndex.Value;
            // Item2 is a length, not an end index: a start of 1 and an end of 3 give a count of 2.
            var count = (int)pr.EndingBaseIndex.Value - index;
            return Tuple.Create(index, count);
        }
    }

    static class SharedStringItemExtension
    {
        internal static string GetReplacedText(this _SharedStringItem ssi)
        {
            var orig = ssi.GetText();
            // All pairs are built from the unmodified text before any replacement, and then each
            // word is swapped for its reading; for text ABCD with a run over 1 to 3 read as xy,
            // the result is AxyD.
            foreach (var r in ssi.Elements<_PhoneticRun>().Select(p => p.CreateRubyInfo(orig)).Where(r => r != null).ToArray()) orig = orig.Replace(r.Word, r.Reading);
            return orig;
        }

        internal static IEnumerable<RubyInfo> GetRuby(this _SharedStringItem ssi)
        {
            var prs = ssi.Elements<_PhoneticRun>();
            if (!prs.Any()) return Enumerable.Empty<RubyInfo>();
            var orig = ssi.GetText();
            return prs.Select(p => p.CreateRubyInfo(orig)).Where(r => r != null);
        }

        /// <summary>
        /// Only direct text and rich-text run children count, so phonetic runs and their settings
        /// never leak into the visible text that the run indices refer to.
        /// </summary>
        internal static string GetText(this _SharedStringItem ssi) => string.Concat(ssi.Elements().Where(e => e is _Text || e is _Run).Select(e => e.InnerText));
    }

    class XlsxSharedStringTable
    {
        private readonly _SharedStringItem[] items;
        private readonly _SharedStringTable sst;

        /// <summary>
        /// A workbook without a shared string part passes null, which gives an empty table.
        /// </summary>
        public XlsxSharedStringTable(_Spreadsheet doc) : this(doc.WorkbookPart?.SharedStringTablePart?.SharedStringTable) { }

        public XlsxSharedStringTable(_SharedStringTable sst)
        {
            this.sst = sst;
            if (sst != null) this.items = sst.Elements<_SharedStringItem>().ToArray();
            else this.items = new _SharedStringItem[0];
        }

        public int Count => this.items.Length;
        /// <summary>
        /// An index outside the table returns null instead of throwing.
        /// </summary>
        public _SharedStringItem this[int index] { get { try { return this.items[index]; } catch (Exception) { return null; } } }

        public IEnumerable<RubyInfo> GetRubies()
        {
            if (this.sst == null) return Enumerable.Empty<RubyInfo>();
            return this.sst.Elements<_SharedStringItem>().SelectMany(ssi => ssi.GetRuby());
        }
    }
}
