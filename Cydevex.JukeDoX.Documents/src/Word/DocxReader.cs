/*
 * Reads a Word file into a DocumentPackage on a worker thread. The file is first copied through
 * the read cache, and the copy is opened; the chapter tree, the properties and the ruby entries
 * are then gathered from it in that order. The chapter name and the file-level properties come
 * from the original path's metadata, not from the copy. The token is handed to the three
 * sub-readers and is not checked here.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Word
{
    public class DocxReader : IDocumentReader
    {
        private readonly string origPath;
        private readonly IDocxReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public DocxReader(string path, IDocxReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
                {
                    // Only the cached copy is opened below, while FileMetaDataReader still points
                    // at origPath.
                    var path = readcache.CopyFile(this.origPath);
                    var file = new FileMetaDataReader(this.origPath);
                    // Opened read-only and disposed once read, which closes the copy.
                    using var doc = WordprocessingDocument.Open(path, false);
                    var chapter = GetChapter(doc, file, token);
                    var prop = GetProeprty(doc, file, token);
                    var ruby = GetRuby(doc, token);

                    return new DocumentPackage()
                    {
                        ChapterTree = chapter,
                        Properties = prop,
                        Rubies = ruby,
                    };
                }
            );
        }

        private ChapterTree GetChapter(WordprocessingDocument doc, FileMetaDataReader file, CancellationToken token)
        {
            var chapter = new DocumentChapterReader(doc, this.setting, this.readcache).Read(token);
            // The tree is renamed after the original file, whatever name the chapter reader gave
            // it.
            chapter.Name = file.Name;
            return chapter;
        }

        private IList<Property> GetProeprty(WordprocessingDocument doc, FileMetaDataReader file, CancellationToken token)
        {
            var res = new DocxPropertyReader(doc, this.setting);
            // ToList collects the document properties into a list so that the file properties can
            // be added after them.
            var list = res.Read(token).ToList();

            var fileProp = file.GetProperties();
            list.AddRange(fileProp);

            return list;
        }

        private IList<RubyInfo> GetRuby(WordprocessingDocument doc, CancellationToken token)
        {
            var comparer = new RubyInfoComparer();
            var res = new DocxRubyReader(doc, this.setting);
            // Distinct keeps only the first of any entries that RubyInfoComparer treats as equal,
            // in reading order.
            return res.Read(token)
                .Distinct(comparer)
                .ToList();
        }
    }
}
