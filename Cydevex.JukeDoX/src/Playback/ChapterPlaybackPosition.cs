using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Cursor over a document's chapters in tree order (each chapter before its children). The
    /// dummy root is never among them. Moves raise ChapterPositionChanged only when the chapter
    /// really changes.
    /// </summary>
    class ChapterPlaybackPosition : IChapterPosition
    {
        private int index;

        public ChapterPlaybackPosition(DocumentFile file, IPlaybackSetting setting)
        {
            this.File = file;
            this.Chapters = file.Document.ChapterTree.GetAllChapters().ToList();
        }

        /// <summary>
        /// Starts at the chapter that holds the caret's paragraph; if none holds it, at the given
        /// chapter, and if that is the dummy root, at the first chapter.
        /// </summary>
        public ChapterPlaybackPosition(ParagraphOffset po, DocumentFile file, JDXChapter chapter, IPlaybackSetting setting)
            : this(file, setting)
        {
            var caretChapter = this.Chapters.FirstOrDefault(c => c.ChapterSync.Paragraphs.Contains(po.Paragraph)) ?? chapter;
            this.index = Math.Max(0, this.Chapters.IndexOf(caretChapter));
        }

        public event EventHandler<PositionChangedEventArgs> ChapterPositionChanged;

        private IList<JDXChapter> Chapters { get; }

        public DocumentFile File { get; }

        public JDXChapter Current => this.Chapters.ElementAtOrDefault(this.index);

        public bool MoveNext()
        {
            return this.MoveTo(this.index + 1, false);
        }

        public bool MovePrev()
        {
            return this.MoveTo(this.index - 1, true);
        }

        public bool MoveToStart()
        {
            return this.MoveTo(0, false);
        }

        public bool MoveToEnd()
        {
            return this.MoveTo(this.Chapters.Count - 1, true);
        }

        /// <summary>
        /// A chapter that is not in this document (such as the dummy root) leaves the position
        /// unchanged.
        /// </summary>
        public void Seek(JDXChapter chapter)
        {
            var i = this.Chapters.IndexOf(chapter);

            if (i != -1)
            {
                this.MoveTo(i, i < this.index);
            }
        }

        private bool MoveTo(int newIndex, bool isReverse)
        {
            if (newIndex < 0 || newIndex >= this.Chapters.Count || newIndex == this.index)
            {
                return false;
            }

            this.index = newIndex;
            this.ChapterPositionChanged?.Invoke(this, new PositionChangedEventArgs(isReverse));
            return true;
        }
    }
}
