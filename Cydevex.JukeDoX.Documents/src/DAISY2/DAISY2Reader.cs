/*
 * Reads a DAISY 2 book into a DocumentPackage on a thread-pool task. It opens the book folder as a
 * DAISY2Package, builds the chapter tree from it, and takes the NCC metadata as the properties,
 * with an empty ruby list.
 */
using System;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Ruby;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    /// <summary>
    /// DAISY2ブック読み取り。
    /// </summary>
    public class DAISY2Reader : IDocumentReader
    {
        public DAISY2Reader(string path, object setting, IDocumentReadCacheService readcache)
        {
            this.origFilePath = path;

            // A directory path is used as the book folder. Any other path, such as the NCC file
            // itself, is taken to sit in that folder, so '/books/a/ncc.html' gives '/books/a'.
            if (System.IO.Directory.Exists(path))
            {
                this.origDirPath = path;
            }
            else
            {
                this.origDirPath = System.IO.Path.GetDirectoryName(this.origFilePath);
            }

            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            // The token is not passed to Task.Run, so cancellation is seen only through the checks
            // inside; await then rethrows the resulting OperationCanceledException to the caller.
            return await Task.Run(() =>
            {
                var package = new DAISY2Package(origDirPath,setting, readcache);

                var chapters = GetChapter(package, token);
                var props = GetProeprty(package, token);
                var rubies = Enumerable.Empty<RubyInfo>().ToList();         //RubyはDAISY3から

                return new DocumentPackage
                {
                    ChapterTree = chapters,
                    Properties = props,
                    Rubies = rubies
                };
            });
        }

        private ChapterTree GetChapter(DAISY2Package package, CancellationToken token)
        {
            //チャプター読み取り
            token.ThrowIfCancellationRequested();

            DAISY2ChapterReader reader = new DAISY2ChapterReader(package);
            return reader.Read(token);
        }

        private IList<Property> GetProeprty(DAISY2Package package, CancellationToken token)
        {
            //プロパティ読み取り
            token.ThrowIfCancellationRequested();

            return package.NCC.MetaData;
        }

        private readonly string origFilePath;
        private readonly string origDirPath;
        private readonly object setting;
        private readonly IDocumentReadCacheService readcache;
    }
}
