/*
 * Reads a CSV file into a package with one table chapter. The file is first copied through the
 * read cache. The copy's text is split into rows and fields, while the name and properties come
 * from the original path. Parsing runs inside Task.Run, and the cancellation token is checked
 * before each row.
 */
using Cydevex.IO;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using Microsoft.VisualBasic.FileIO;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Texts.CSV
{
    /// <summary>
    /// CSVファイルを一つの表の章として読みます
    /// </summary>
    public class CSVReader : IDocumentReader
    {
        private readonly string origPath;
        private readonly ICSVReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public CSVReader(string path, ICSVReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                // The original path is read only for metadata. All content comes from the cached
                // copy.
                var path = this.readcache.CopyFile(this.origPath);

                var file = new FileMetaDataReader(this.origPath);

                string content;
                using (var fileStream = File.OpenRead(path))
                {
                    content = fileStream.ReadAsText();
                }

                // The tree keeps the full file name, while the chapter name takes only its first
                // line, trimmed.
                var tree = new ChapterTree() { Name = file.NameWithoutExtenson };
                tree.Children.Add(new DocumentChapter()
                {
                    HasParagraphs = false,
                    HasTables = true,
                    Name = file.NameWithoutExtenson.GetFirstLine().Trim(),
                    Level = 0,
                    Paragraphs = null,
                    Table = new Table(this.GetTable(content, token).ToList()),
                });

                return new DocumentPackage()
                {
                    ChapterTree = tree,
                    Properties = file.GetProperties().ToList(),
                    Rubies = new List<RubyInfo>(),
                };
            });
        }

        // 行と列に分ける。引用符で囲まれた項目は区切り文字を含んでも一つの項目のまま
        private IEnumerable<TableRow> GetTable(string content, CancellationToken token)
        {
            using (var parser = new TextFieldParser(new StringReader(content)))
            {
                parser.TextFieldType = FieldType.Delimited;
                // The delimiters come from the setting, so the same reader can handle tab- or
                // semicolon-separated files.
                parser.SetDelimiters(this.setting.CSVDelimiters);
                parser.HasFieldsEnclosedInQuotes = true;
                // y is the zero-based row index passed to each TableRow. The first line of the
                // file becomes row 0, with no header treatment.
                for (int y = 0; !parser.EndOfData; y++)
                {
                    // A cancellation between rows throws OperationCanceledException out of the
                    // enumeration and so out of Read.
                    token.ThrowIfCancellationRequested();
                    yield return new TableRow(parser.ReadFields().Select(CreateCell).ToList(), y);
                }
            }
        }

        // セル作成
        private static Contents CreateCell(string text)
        {
            var content = new Contents();
            content.AppendText(text);
            return content;
        }
    }
}
