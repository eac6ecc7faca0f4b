/*
 * Walks one chapter's text piece by piece, starting at a caret. ChapterData is the paragraph
 * cursor and builds each paragraph's data through a CaretDataFactory; the constructor seeks it to
 * the caret's paragraph. Each move first tries to step within the current paragraph. When that
 * fails, it steps ChapterData and places the new paragraph at its start going forward or at its
 * end going back.
 */
using System;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class CaretInChapterPosition : IInChapterPosition
    {
        public CaretInChapterPosition(ParagraphOffset po, DocumentFile file, JDXChapter chapter, ITextSplitter spl)
        {
            this.ChapterData = new ChapterData(chapter, new CaretDataFactory(po, file, chapter, spl));
            // Only the paragraph is sought here; the caret paragraph's data is already built from
            // the full caret offset by CaretDataFactory.
            this.ChapterData.Seek(po.Paragraph);
        }

        ChapterData ChapterData { get; }

        IParagraphData ParagraphData => this.ChapterData.Current;

        public TextToRead Current => this.ParagraphData?.Current;

        public event EventHandler<PositionChangedEventArgs> InChapterPositionChanged;

        /// <summary>
        /// The paragraph cursor may already have advanced when false comes back from MoveStart on
        /// the new paragraph, so a false result does not always mean nothing moved.
        /// </summary>
        public bool MoveNext()
        {
            if (this.ParagraphData?.MoveNext() == true)
            {
                return true;
            }

            if (this.ChapterData.MoveNext())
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

            if (this.ChapterData.MovePrev())
            {
                return this.ParagraphData?.MoveEnd() == true;
            }

            return false;
        }

        public bool MoveToEnd()
        {
            // Both steps must succeed, and && short-circuits, so the paragraph data is not touched
            // when ChapterData cannot move.
            return this.ChapterData.MoveEnd()
                && this.ParagraphData?.MoveEnd() == true;
        }

        public bool MoveToStart()
        {
            return this.ChapterData.MoveStart()
                && ParagraphData?.MoveStart() == true;
        }

        public void Seek(ParagraphOffset po)
        {
            // Order matters: ParagraphData is read from ChapterData.Current, so the paragraph must
            // be sought before the offset within it.
            this.ChapterData.Seek(po.Paragraph);
            this.ParagraphData?.Seek(po);
        }
    }
}
