/*
 * Serves as the cursor over the selected cells of a table chapter. The constructor asks the
 * chapter's table for the cells in its selected range, using the horizontal or vertical getter as
 * the playback setting chooses. It maps each cell to its paragraph and keeps them as an array.
 * Paragraph data is made by the factory on first access and cached per paragraph. MoveNext parks
 * one past the end and MovePrev clamps at 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;

namespace Cydevex.JukeDoX.Playback
{
    public class TableData
    {
        readonly IParagraphDataFactory pFactory;
        readonly IPlaybackSetting setting;

        public TableData(JDXChapter chapter, IPlaybackSetting setting, IParagraphDataFactory pFact)
        {
            this.pFactory = pFact;
            this.setting = setting;
            // The read mode and the selected range are fixed here; later changes to the setting or
            // selection do not reorder or resize this cursor.
            Paragraphs = GetParagraphs(chapter, setting).ToArray();
            Index = 0;
            Dict = new Dictionary<Paragraph, IParagraphData>();
        }

        static IEnumerable<Paragraph> GetParagraphs(JDXChapter chapter, IPlaybackSetting setting)
        {

            var table = chapter.Table;
            var range = table.SelectedRange;

            // Horizontal walks the range with the horizontal getter, as JDXTable shows the cells,
            // and Vertical with the vertical one.
            if (setting.TableReadMode == TableReadMode.Horizontal)
            {
                // Two cells that map to the same paragraph would share one entry in Dict.
                return table.GetByRangeHorizontal(range)
                            .Select(c => chapter.ChapterSync.Get(c));
            }
            else
            {
                return table.GetByRangeVertical(range)
                            .Select(c => chapter.ChapterSync.Get(c));
            }
        }

        Paragraph[] Paragraphs { get; }

        int Index { get; set; }

        /// <summary>
        /// Revisiting a cell reuses its data instance instead of calling the factory again.
        /// </summary>
        Dictionary<Paragraph, IParagraphData> Dict { get; }

        public IParagraphData Current => this.Get();

        /// <summary>
        /// Returns null for an empty selection, once MoveNext has stepped past the last cell, or
        /// after a seek to a paragraph outside the selected cells.
        /// </summary>
        IParagraphData Get()
        {
            if (this.Paragraphs.Length < 1) return null;
            if (this.Index < 0 || this.Index >= this.Paragraphs.Length) return null;

            var c = this.Paragraphs[this.Index];

            if (!this.Dict.ContainsKey(c))
            {
                Add(c);
            }

            return this.Dict[c];
        }

        void Add(Paragraph p)
        {
            var data = pFactory.Cteate(p);
            this.Dict.Add(p, data);
        }

        public bool MoveNext()
        {
            var next = this.Index + 1;

            if (next >= this.Paragraphs.Length)
            {
                // For example, with 4 cells and Index 3, Index becomes 4 and Current is null;
                // MovePrev then brings it back to 3.
                this.Index = this.Paragraphs.Length;
                return false;
            }
            else
            {
                this.Index = next;
                return true;
            }
        }

        public bool MovePrev()
        {
            var prev = this.Index - 1;

            if (prev < 0)
            {
                this.Index = 0;
                return false;
            }
            else
            {
                this.Index = prev;
                return true;
            }
        }

        public bool MoveEnd()
        {
            // With no cells Index becomes -1, yet true is returned and Current is null.
            this.Index = this.Paragraphs.Length - 1;
            return true;
        }

        public bool MoveStart()
        {
            // Returns true even when already at 0 or when there are no cells.
            this.Index = 0;
            return true;
        }

        public void Seek(Paragraph p)
        {
            // Finds the first cell mapped to the paragraph; a paragraph not among the selected
            // cells gives -1.
            var match = this.Paragraphs.FirstOrDefault(t => t == p);
            this.Index = System.Array.IndexOf(this.Paragraphs, match);
        }
    }
}
