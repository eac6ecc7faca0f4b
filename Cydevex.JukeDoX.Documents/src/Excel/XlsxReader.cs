/*
 * Reads an .xlsx file on a thread-pool task into a DocumentPackage holding a chapter tree,
 * properties and ruby. The file is first copied through the read cache and the copy is opened
 * read-only, while file metadata comes from the original path. A shared string table and a map of
 * worksheet parts by relationship id are built once and shared by the chapter and ruby readers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.Excel.Chapter;
using Cydevex.JukeDoX.Documents.Excel.Property;
using Cydevex.JukeDoX.Documents.Excel.Ruby;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;

namespace Cydevex.JukeDoX.Documents.Excel
{
    public class XlsxReader : IDocumentReader
    {
        private readonly string origPath;
        private readonly IXlsxReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public XlsxReader(string path, IXlsxReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                var path = readcache.CopyFile(origPath);

                var fileMetaData = new FileMetaDataReader(origPath);
                // The using declaration closes the package when the lambda returns, so every
                // reader's lazy output must be materialized before then; the chapter tree,
                // property list and ruby list are all filled here for that reason.
                using var doc = SpreadsheetDocument.Open(path, false);
                var sst = new XlsxSharedStringTable(doc);
                var wspDic = GetWorkSheetDictionary(doc);
                var chapter = GetChapter(doc, sst, wspDic, fileMetaData, token);
                var property = GetProeprty(doc, fileMetaData, token);
                var ruby = GetRuby(doc, sst, wspDic, token);
                return new DocumentPackage()
                {
                    ChapterTree = chapter,
                    Properties = property,
                    Rubies = ruby,
                };
            });
        }

        // シートデータを取得する
        private Dictionary<string, WorksheetPart> GetWorkSheetDictionary(SpreadsheetDocument doc)
        {
            var wbp = doc.WorkbookPart;
            // Keys are the relationship ids that Sheet.Id refers to, which is how sheets are
            // matched to their parts.
            return wbp.WorksheetParts.ToDictionary(wsp => wbp.GetIdOfPart(wsp));
        }

        // 章データを取得する
        private ChapterTree GetChapter(SpreadsheetDocument doc, XlsxSharedStringTable sst, IDictionary<string, WorksheetPart> wspDic, FileMetaDataReader file, CancellationToken token)
        {
            var reader = new XlsxChapterReader(doc, sst, wspDic, this.setting, this.readcache);
            var chapterTree = new ChapterTree() { Name = file.NameWithoutExtenson };
            foreach (var item in reader.Read())
            {
                // The token is checked only after each sheet has been read, so a large sheet
                // finishes before cancellation is honoured.
                token.ThrowIfCancellationRequested();
                chapterTree.Children.Add(item);
            }
            return chapterTree;
        }

        // プロパティを取得する
        private IList<MetaData.Property> GetProeprty(SpreadsheetDocument doc, FileMetaDataReader file, CancellationToken token)
        {
            var reader = new XlsxPropertyReader(doc, this.setting);
            var prop = reader.Read(token);
            var fileprop = file.GetProperties();
            // Core properties come first, followed by those from the file metadata.
            return prop.Concat(fileprop).ToList();
        }

        // ルビ情報を取得する
        private IList<RubyInfo> GetRuby(SpreadsheetDocument doc, XlsxSharedStringTable sst, Dictionary<string, WorksheetPart> wspDic, CancellationToken token)
        {
            var rubyReader = new XlsxRubyReader(doc, sst, wspDic, this.setting);
            return rubyReader.Read(token).ToList();
        }
    }
}
