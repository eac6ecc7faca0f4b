/*
 * Reads a plain-text file into a document package on a thread-pool task. The file is handed to the
 * read cache, its metadata reader is created and the whole text is read. Ruby pairs are then
 * extracted from the full text, and one chapter is built and placed under a tree named after the
 * file. The rubies are extracted before the chapter is built because the chapter reader needs them
 * for replacement, and the same array is returned in the package.
 */
using Cydevex.IO;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Ruby;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Texts.Text
{
    public class TextReader : IDocumentReader
    {
        private readonly string origPath;
        private readonly ITextReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public TextReader(string path, ITextReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.origPath = path;
            this.setting = setting;
            this.readcache = readcache;
        }

        public async Task<DocumentPackage> Read(CancellationToken token)
        {
            // Task.Run is not given the token, so cancellation is seen only while chapter pieces
            // are built.
            return await Task.Run(() =>
            {
                this.readcache.CopyFile(this.origPath);

                var file = new FileMetaDataReader(this.origPath);

                var content = ReadText();

                var rubies = this.GetRuby(content);

                var tree = this.GetChapter(content, rubies, file, token);

                var property = file.GetProperties().ToList();

                return new DocumentPackage()
                {
                    ChapterTree = tree,
                    Properties = property,
                    Rubies = rubies
                };
            });
        }

        private string ReadText()
        {
            using (var fileStream = File.OpenRead(this.origPath))
            {
                return fileStream.ReadAsText();
            }
        }

        /// <summary>
        /// ToArray runs the lazy ruby search once, so chapter building and the package share one
        /// result.
        /// </summary>
        private RubyInfo[] GetRuby(string content)
        {
            return new TextRubyReader(content, this.setting).GetRubies().ToArray();
        }

        private ChapterTree GetChapter(string content, RubyInfo[] rubies, FileMetaDataReader file, CancellationToken token)
        {
            var tree = new ChapterTree()
            {
                Name = file.NameWithoutExtenson
            };

            IChapter c = new TextChapterReader(file.NameWithoutExtenson, content, rubies, this.setting).Read(token);

            tree.Children.Add(c);

            return tree;
        }
    }
}
