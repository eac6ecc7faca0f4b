/*
 * Collects ruby information for the workbook by scanning every sheet's cells for shared-string
 * cells flagged to show phonetics. It takes the distinct shared string indexes those cells point
 * to and asks the shared string table for the ruby of each. Sheets whose id has no WorksheetPart
 * are skipped rather than failing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.JukeDoX.Documents.Ruby;

namespace Cydevex.JukeDoX.Documents.Excel.Ruby
{
    internal class XlsxRubyReader
    {
        private SpreadsheetDocument doc;
        private XlsxSharedStringTable sst;
        private IDictionary<string, WorksheetPart> wsps;
        private IXlsxReaderSetting setting;

        public XlsxRubyReader(SpreadsheetDocument doc, XlsxSharedStringTable sst, IDictionary<string, WorksheetPart> wsps, IXlsxReaderSetting setting)
        {
            this.doc = doc;
            this.sst = sst;
            this.wsps = wsps;
            this.setting = setting;
        }

        public IEnumerable<RubyInfo> Read(CancellationToken token)
        {
            var refers = doc.WorkbookPart.Workbook.Sheets.Elements<Sheet>()
                .Select(s => GetWorkSheet(s, wsps))
                .Where(o => o != null)
                .SelectMany(ws => ws.Worksheet.Descendants<Cell>())
                .Where(c => c.IsRubyCell())
                .Select(c => c.GetRubyRefers())
                .Distinct();

            foreach (var item in refers)
            {
                token.ThrowIfCancellationRequested();
                foreach (var ruby in CreateRuby(item, sst))
                {
                    yield return ruby;
                }
            }
        }

        // WS取得
        private static WorksheetPart GetWorkSheet(Sheet s, IDictionary<string, WorksheetPart> wsps)
        {
            WorksheetPart wsp = null;
            if (wsps.TryGetValue(s.Id.Value, out wsp))
            {
                return wsp;
            }
            return null;
        }

        private static IEnumerable<RubyInfo> CreateRuby(int rf, XlsxSharedStringTable sst)
        {
            // Negative and out-of-range indexes, e.g. -1 from an unparsable value or 10 in a
            // 10-entry table, give no ruby instead of throwing.
            if (rf < 0)
            {
                return Enumerable.Empty<RubyInfo>();
            }

            if (rf >= sst.Count)
            {
                return Enumerable.Empty<RubyInfo>();
            }

            return sst[rf].GetRuby();
        }
    }
}
