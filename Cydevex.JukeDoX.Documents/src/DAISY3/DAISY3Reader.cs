/*
 * Reads a DAISY3 book into a DocumentPackage. It builds a DAISY3Package from the book's directory,
 * derives the chapter tree through DAISY3ChapterReader, and takes the property list from the
 * package's OPF metadata. The work runs on the thread pool, and cancellation is checked before the
 * chapter and property stages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;


namespace Cydevex.JukeDoX.Documents.DAISY3
{
    public class DAISY3Reader : IDocumentReader
    {
        private readonly string origFilePath;
        private readonly string origDirPath;
        private readonly object setting;
        private readonly IDocumentReadCacheService readcache;

        public DAISY3Reader(string path, object setting, IDocumentReadCacheService readcache)
        {
            this.origFilePath = path;
            // A directory path is used as the book folder directly; any other path is treated as a
            // file inside the folder, and its parent directory is used.
            if (Directory.Exists(path))
            {
                this.origDirPath = path;
            }
            else
            {
                this.origDirPath = Path.GetDirectoryName(this.origFilePath);
            }
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                var package = new DAISY3Package(this.origDirPath, this.setting, this.readcache);
                var chapters = GetChapter(package, token);

                var properties = GetProeprty(package, token);

                // No ruby data is produced for DAISY3, so Rubies is always an empty list.
                var ruby = Enumerable.Empty<RubyInfo>().ToList();

                return new DocumentPackage
                {
                    ChapterTree = chapters,
                    Properties = properties,
                    Rubies = ruby
                };
            });
        }

        private ChapterTree GetChapter(DAISY3Package package, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            // The token is also handed to the chapter reader, not only checked before it starts.
            return new DAISY3ChapterReader(package).Read(token);
        }

        private IList<Property> GetProeprty(DAISY3Package package, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            return package.OPF.MetaData;
        }

        private IList<RubyInfo> GetRuby(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            return new RubyInfo[0];
        }
    }
}
