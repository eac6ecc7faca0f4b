/*
 * Produces one chapter per worksheet, in the order the workbook lists its sheets. Each sheet's
 * relationship id is resolved to its WorksheetPart and handed to a TableReader. Read is lazy, so
 * sheets are parsed only as the caller enumerates, which must happen while the document is still
 * open.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Cydevex.JukeDoX.Documents.Chapter;


namespace Cydevex.JukeDoX.Documents.Excel.Chapter
{
    internal class XlsxChapterReader
    {
        private readonly SpreadsheetDocument doc;
        private readonly XlsxSharedStringTable sst;
        private readonly IDictionary<string, WorksheetPart> wspd;
        private readonly IXlsxReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public XlsxChapterReader(SpreadsheetDocument doc, XlsxSharedStringTable sst, IDictionary<string, WorksheetPart> wspd, IXlsxReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.doc = doc;
            this.sst = sst;
            this.wspd = wspd;
            this.setting = setting;
            this.readcache = readcache;
        }

        public IEnumerable<IChapter> Read()
        {
            foreach (var item in doc.WorkbookPart.Workbook.Sheets.Elements<Sheet>())
            {
                yield return CreateChapter(item);
            }
        }

        // 章を作成する
        private IChapter CreateChapter(Sheet item)
        {
            var sid = item.Id.Value;
            var name = item.Name.Value;
            // The id must be a key of the dictionary built by XlsxReader; the indexer throws
            // KeyNotFoundException otherwise.
            var wsp = this.wspd[sid];

            var reader = new TableReader(name, wsp, this.sst, this.setting, this.readcache);
            return reader.Read();
        }
    }
}
