/*
 * Reads an EPUB 2 file into a DocumentPackage that holds its chapter tree, metadata properties and
 * ruby annotations. Read first copies the source through the read cache and builds an EPUB2Package
 * from the copy on a thread-pool task. It then derives each part from that one package in turn,
 * checking the cancellation token before each part.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    public class EPUB2Reader : IDocumentReader
    {
        private readonly string origPath;
        private readonly IEPUBReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public EPUB2Reader(string path, IEPUBReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {

            // The token is not passed to Task.Run and package construction never checks it, so
            // cancellation is only noticed between the three stages. It surfaces when the await
            // rethrows the OperationCanceledException.
            return await Task.Run(() =>
            {
                // The package opens the path returned by CopyFile, not the original path.
                var package = new EPUB2Package(this.readcache.CopyFile(origPath), setting, readcache);

                var chapterTree = GetChapter(package, token);
                var property = GetProeprty(package, token);
                var ruby = GetRuby(package, token);

                return new DocumentPackage()
                {
                    ChapterTree = chapterTree,
                    Properties = property,
                    Rubies = ruby
                };
            });
        }

        private ChapterTree GetChapter(EPUB2Package package, System.Threading.CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var chapterReader = new EPUB2ChapterReader(package);
            return chapterReader.Read(token);
        }

        private IList<Property> GetProeprty(EPUB2Package package, System.Threading.CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // This returns the OPF's own list rather than a copy.
            return package.Opf.MetaData;
        }

        private IList<RubyInfo> GetRuby(EPUB2Package package, System.Threading.CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // Ruby entries from every loaded content document are flattened into one list.
            // Duplicates, as judged by RubyInfoComparer, are removed, and Distinct keeps the first
            // occurrence of each.
            return package.ContentDocuments.Select(kv => kv.Value).SelectMany(h => h.GetRuby()).Distinct(new RubyInfoComparer()).ToList();
        }
    }
}
