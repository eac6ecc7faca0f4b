/*
 * Walks the selected cells of a table chapter piece by piece. TableData is the cell cursor, and a
 * TableCellDataFactory builds each cell's data. Moves try within the current cell first and then
 * step to the neighbouring cell, starting it at its beginning going forward or at its end going
 * back.
 */
using System;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class TableSectionInChapterPosition : IInChapterPosition
    {
        public TableSectionInChapterPosition(DocumentFile file, JDXChapter chapter, ITextSplitter spl, IPlaybackSetting setting)
        {
            // The setting reaches both the cursor, which orders the cells, and the cell data
            // factory.
            this.TableData = new TableData(chapter, setting, new TableCellDataFactory(file, chapter, spl, setting));
        }

        TableData TableData { get; }

        IParagraphData ParagraphData => this.TableData.Current;

        /// <summary>
        /// Null when the selection has no cells or the cursor is past the last one.
        /// </summary>
        public TextToRead Current => this.ParagraphData?.Current;

        public event EventHandler<PositionChangedEventArgs> InChapterPositionChanged;

        public bool MoveNext()
        {
            if (this.ParagraphData?.MoveNext() == true)
            {
                return true;
            }

            // A false result here leaves TableData one past the last cell.
            if (this.TableData.MoveNext())
            {
                return this.ParagraphData?.MoveStart() == true;
            }

            return false;
        }

        public bool MovePrev()
        {
            if (this.ParagraphData?.MovePrev() == true)
            {
                return true;
            }

            if (this.TableData.MovePrev())
            {
                return this.ParagraphData?.MoveEnd() == true;
            }

            return false;
        }

        public bool MoveToEnd()
        {
            // True only when TableData lands on a cell and that cell can move to its end.
            return this.TableData.MoveEnd()
                && this.ParagraphData?.MoveEnd() == true;
        }

        public bool MoveToStart()
        {
            return this.TableData.MoveStart()
                && ParagraphData?.MoveStart() == true;
        }

        public void Seek(ParagraphOffset po)
        {
            // A paragraph not among the selected cells sets the index to -1, after which Current
            // is null and the offset seek is skipped.
            this.TableData.Seek(po.Paragraph);
            this.ParagraphData?.Seek(po);
        }
    }
}
