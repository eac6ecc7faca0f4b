/*
 * Holds a position over a fixed, prebuilt list of text pieces for one chapter, kept as an index
 * that starts at 0. Each move that changes the index raises InChapterPositionChanged. Backward
 * moves and moves to the end are flagged as reverse. Seek picks the last piece that contains the
 * given offset and leaves the index alone when none does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    class InChapterPlaybackPosition : IInChapterPosition
    {
        readonly IList<TextToRead> texts;

        /// <summary>
        /// Kept within 0..MaxIndex by the moves, except that with an empty list MoveNext or
        /// MoveToEnd sets it to -1.
        /// </summary>
        int index;

        public InChapterPlaybackPosition(IList<TextToRead> texts, JDXChapter chapter, DocumentFile file)
        {
            this.texts = texts;
            this.File = file;
            this.Chapter = chapter;
        }

        public event EventHandler<PositionChangedEventArgs> InChapterPositionChanged;

        public DocumentFile File { get; }

        public JDXChapter Chapter { get; }

        /// <summary>
        /// The bounds check makes Current null instead of throwing for an empty list or an index of
        /// -1.
        /// </summary>
        public TextToRead Current => this.index >= 0 && this.index < this.texts.Count ? this.texts[this.index] : null;

        int MaxIndex => this.texts.Count - 1;

        public bool MoveNext()
        {
            if (this.index < this.MaxIndex)
            {
                this.index++;
                this.InChapterPositionChanged?.Invoke(this, new PositionChangedEventArgs(isReverse: false));
                return true;
            };

            // Clamps at the last piece without raising the event; for example, with 3 pieces the
            // index stays 2 and false is returned.
            this.index = this.MaxIndex;
            return false;
        }

        public bool MovePrev()
        {
            if (this.index > 0)
            {
                this.index--;
                this.InChapterPositionChanged?.Invoke(this, new PositionChangedEventArgs(isReverse: true));
                return true;
            };

            this.index = 0;
            return false;
        }

        public bool MoveToStart()
        {
            if (this.index != 0)
            {
                this.index = 0;
                this.InChapterPositionChanged?.Invoke(this, new PositionChangedEventArgs(isReverse: false));
                return true;
            }

            return false;
        }

        public bool MoveToEnd()
        {
            if (this.index != this.MaxIndex)
            {
                this.index = this.MaxIndex;
                // Raised with isReverse true, as MovePrev is, even though the index moves toward
                // the end.
                this.InChapterPositionChanged?.Invoke(this, new PositionChangedEventArgs(isReverse: true));
                return true;
            }

            return false;
        }

        public void Seek(ParagraphOffset po)
        {
            // LastOrDefault makes the later piece win when several contain the offset. With no
            // match, target is null and IndexOf returns -1, so the index is kept.
            var target = this.texts.LastOrDefault(t => t.Contains(po));
            var newIndex = this.texts.IndexOf(target);

            if (newIndex != -1)
            {
                this.index = newIndex;
            }
        }
    }
}
