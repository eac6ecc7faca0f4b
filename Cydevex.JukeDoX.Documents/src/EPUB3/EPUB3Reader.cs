/*
 * Reads an EPUB3 file on a thread-pool thread. It copies the file through the cache service, opens
 * the package from the copy, then builds the chapter tree, metadata and ruby list and returns them
 * together. Cancellation is checked before each of the three builds, not while the package opens.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    public class EPUB3Reader : IDocumentReader
    {
        private readonly string origPath;
        private readonly IEPUBReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public EPUB3Reader(string path, IEPUBReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                // The package is opened from the path CopyFile returns, not from the path given to
                // the reader.
                var epub = new EPUB3Package(readcache.CopyFile(origPath), this.setting, readcache);
                var chapters = GetChapter(epub, token);
                var props = GetProeprty(epub, token);
                var rubies = GetRuby(epub, token);
                return new DocumentPackage()
                {
                    ChapterTree = chapters,
                    Properties = props,
                    Rubies = rubies,
                };
            });
        }

        private ChapterTree GetChapter(EPUB3Package package, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var chapterreader = new EPUB3ChapterReader(package);
            return chapterreader.Read(token);
        }

        private IList<Property> GetProeprty(EPUB3Package package, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // The OPF's own list is returned, not a copy.
            return package.Opf.MetaData;
        }
        private IList<RubyInfo> GetRuby(EPUB3Package package, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Ruby entries from all content documents are merged, and Distinct keeps the first of
            // each group that RubyInfoComparer treats as equal.
            return package.ContentDocuments.Select(kv => kv.Value).SelectMany(h => h.GetRuby()).Distinct(new RubyInfoComparer()).ToList();
        }
    }
}
