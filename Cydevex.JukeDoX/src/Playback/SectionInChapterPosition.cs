/*
 * Walks one chapter piece by piece through its paragraphs in order. ChapterData is the paragraph
 * cursor, and a ParagraphDataFactory builds each paragraph's data. Moves try the current paragraph
 * first and only step the paragraph cursor once it is exhausted. The new paragraph is placed at
 * its start going forward or at its end going back.
 */
using System;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class SectionInChapterPosition : IInChapterPosition
    {
        public SectionInChapterPosition(DocumentFile file, JDXChapter chapter, ITextSplitter spl)
        {
            // There is no initial seek, so the position begins wherever ChapterData starts.
            this.ChapterData = new ChapterData(chapter, new ParagraphDataFactory(file, chapter, spl));
        }

        ChapterData ChapterData { get; }

        IParagraphData ParagraphData => this.ChapterData.Current;

        /// <summary>
        /// Null whenever ChapterData has no current paragraph.
        /// </summary>
        public TextToRead Current => this.ParagraphData?.Current;

        public event EventHandler<PositionChangedEventArgs> InChapterPositionChanged;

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

            // Crossing backward lands on the previous paragraph's last piece, so reverse reading
            // continues from where that paragraph ends.
            if (this.ChapterData.MovePrev())
            {
                return this.ParagraphData?.MoveEnd() == true;
            }

            return false;
        }

        public bool MoveToEnd()
        {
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
            // ChapterData must be positioned first because ParagraphData is read from its Current.
            this.ChapterData.Seek(po.Paragraph);
            this.ParagraphData?.Seek(po);
        }
    }
}
