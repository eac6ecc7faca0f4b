/*
 * Saves a chapter tree as one UTF-8 text file. Chapters are flattened in GetAllChapters order into
 * lines, which TextUtil joins before a single write. Properties, rubies and the original path are
 * not used.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Writer;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Texts.Text
{
    /// <summary>
    /// 章の本文を章の順にテキストファイル（UTF-8）へ保存します
    /// </summary>
    public class TextWriter : IDocumentWriter
    {
        /// <summary>
        /// IDocumentWriter implementation
        /// </summary>
        public async Task Save(string path, ChapterTree chapters, IList<Property> props, IList<RubyInfo> rubies, string origpath)
        {
            // The whole text is built in memory before the file is opened.
            var text = new TextUtil().Join(chapters.GetAllChapters().SelectMany(GetLines));
            // The false argument overwrites any existing file. Encoding.UTF8 makes StreamWriter
            // write a byte order mark first.
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                await writer.WriteAsync(text);
            }
        }

        /// <summary>
        /// 段落を1行ずつ、表ならセルを行の順に1行ずつ返します
        /// </summary>
        private static IEnumerable<string> GetLines(IChapter c)
        {
            if (c.HasTables)
            {
                // Each cell becomes one line, row by row, so a 2×3 table gives six lines and its
                // column layout is lost.
                return c.Table.SelectMany(r => r).Select(cell => cell.Text);
            }
            // A chapter with null Paragraphs adds nothing, not an empty line.
            return c.Paragraphs?.Select(p => p.Text) ?? Enumerable.Empty<string>();
        }
    }
}
