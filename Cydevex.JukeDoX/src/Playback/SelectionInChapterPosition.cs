/*
 * Walks the pieces of a selected range across the paragraphs it covers. SelectionData is the
 * paragraph cursor, and a LimiterParagraphDataFactory builds each paragraph's data restricted to
 * the range. Moves try within the current paragraph first and then step to the neighbouring
 * paragraph, landing at its start or end.
 */
using System;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class SelectionInChapterPosition : IInChapterPosition
    {
        public SelectionInChapterPosition(DocumentRange dr, DocumentFile file, ITextSplitter spl)
        {
            // The same range goes to both the cursor, which chooses the paragraphs, and the
            // factory, which limits the text within each one.
            this.SelectionData = new SelectionData(
                    file,
                    dr,
                    new LimiterParagraphDataFactory(file, dr, spl)
               );
        }

        SelectionData SelectionData { get; }

        IParagraphData ParagraphData => this.SelectionData.Current;

        public TextToRead Current => this.ParagraphData?.Current;

        public event EventHandler<PositionChangedEventArgs> InChapterPositionChanged;

        /// <summary>
        /// On the last paragraph SelectionData.MoveNext parks past the end, so Current becomes null
        /// after a false result.
        /// </summary>
        public bool MoveNext()
        {
            if (this.ParagraphData?.MoveNext() == true)
            {
                return true;
            }

            if (this.SelectionData.MoveNext())
            {
                return this.ParagraphData?.MoveStart() == true;
            }

            return false;
        }

        /// <summary>
        /// On the first paragraph SelectionData.MovePrev clamps to 0, so the paragraph cursor stays
        /// put when false is returned.
        /// </summary>
        public bool MovePrev()
        {
            if (this.ParagraphData?.MovePrev() == true)
            {
                return true;
            }

            if (this.SelectionData.MovePrev())
            {
                return this.ParagraphData?.MoveEnd() == true;
            }

            return false;
        }

        public bool MoveToEnd()
        {
            // This also recovers from the past-the-end state, since MoveEnd resets the index to
            // the last paragraph.
            return this.SelectionData.MoveEnd()
                && this.ParagraphData?.MoveEnd() == true;
        }

        public bool MoveToStart()
        {
            return this.SelectionData.MoveStart()
                && ParagraphData?.MoveStart() == true;
        }

        public void Seek(ParagraphOffset po)
        {
            // For a paragraph outside the selection Current becomes null, and the null-conditional
            // then skips the offset seek.
            this.SelectionData.Seek(po.Paragraph);
            this.ParagraphData?.Seek(po);
        }
    }
}
