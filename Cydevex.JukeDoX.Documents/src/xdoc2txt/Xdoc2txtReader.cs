/*
 * Reads any file that xdoc2txt can handle as plain text. On a thread-pool task it copies the file
 * through the read cache, extracts all its text from the copy through one shared wrapper, and
 * packages that text as a single chapter with file-system properties and no rubies.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.xdoc2txt
{
    public class Xdoc2txtReader : IDocumentReader
    {
        /// <summary>
        /// xdoc2txt.dllのラッパをインスタンス化し、開放するまで使いまわす
        /// </summary>
        static readonly Xdoc2txtWrapper xdoc2txt = new Xdoc2txtWrapper();

        readonly string origPath;
        readonly IDocumentReadCacheService readcache;

        public Xdoc2txtReader(string path, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.readcache = readcache;
        }

        /// <summary>
        /// IDocumentReader implementation
        /// </summary>
        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            return await Task.Run(() =>
            {
                // Text is extracted from the cached copy, while properties and the name are read
                // from the original path.
                var copiedPath = readcache.CopyFile(origPath);
                var file = new FileMetaDataReader(origPath);

                var cs = GetChapter(copiedPath, file, token);
                IList<Property> ps = file.GetProperties().ToList();
                // This format supplies no ruby information, so the list is empty.
                IList<Ruby.RubyInfo> rs = Enumerable.Empty<Ruby.RubyInfo>().ToList();

                return new DocumentPackage
                {
                    ChapterTree = cs,
                    Properties = ps,
                    Rubies = rs
                };
            });
        }


        /// <summary>
        /// テキストのみのドキュメントを作成する
        /// </summary>
        private ChapterTree GetChapter(string copiedPath, FileMetaDataReader file, CancellationToken token)
        {
            // Cancellation is checked only here, before extraction, and the extraction call itself
            // cannot be interrupted.
            token.ThrowIfCancellationRequested();

            // The tree is named after the file name without its extension and holds exactly one
            // chapter, at level 0.
            var tree = new ChapterTree { Name = file.NameWithoutExtenson };

            var chap = new DocumentChapter
            {
                Name = file.NameWithoutExtenson.GetFirstLine().Trim(),
                Level = 0,
                HasParagraphs = true,
                HasTables = false,
                Paragraphs = new Paragraphs(),
            };
            var par = new Contents();

            // The whole extracted text goes into one Contents, so the chapter has a single
            // paragraph entry.
            var text = xdoc2txt.ExtractText(copiedPath);
            par.AppendText(text);
            chap.Paragraphs.Add(par);

            tree.Children.Add(chap);
            return tree;
        }
    }
}
