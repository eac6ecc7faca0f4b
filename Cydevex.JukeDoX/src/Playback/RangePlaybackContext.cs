using System.Collections.Generic;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Plays one range of one file (a text selection or a table's selected cells) through a single
    /// in-chapter cursor. There is no other file or chapter to move to; at the end of the range it
    /// stops, or with repeat starts the range again.
    /// </summary>
    class RangePlaybackContext : IPlaybackContext
    {
        private readonly IInChapterPosition position;
        private readonly bool repeat;

        public RangePlaybackContext(DocumentFile file, JDXChapter chapter, IInChapterPosition position, bool repeat)
        {
            this.TargetDocument = file;
            this.TargetDocuments = new[] { file };
            this.TargetChapter = chapter;
            this.position = position;
            this.repeat = repeat;
        }

        public DocumentFile TargetDocument { get; }

        public IList<DocumentFile> TargetDocuments { get; }

        public JDXChapter TargetChapter { get; }

        public TextToRead GetTextToRead()
        {
            return this.position.Current;
        }

        public bool Continue()
        {
            if (this.MoveNextPosition()) { return true; }

            return this.repeat && this.MoveStartPosition();
        }

        public bool MoveNextFile(bool loop) => false;

        public bool MoveNextChapter() => false;

        public bool MoveNextPosition() => this.position.MoveNext();

        public bool MovePrevFile(bool loop) => false;

        public bool MovePrevChapter() => false;

        public bool MovePrevPosition() => this.position.MovePrev();

        public bool MoveStartFile() => false;

        public bool MoveLastFile() => false;

        public bool MoveStartChapter() => false;

        public bool MoveLastChapter() => false;

        public bool MoveStartPosition() => this.position.MoveToStart();

        public bool MoveLastPosition() => this.position.MoveToEnd();

        public void SeekToFile(DocumentFile file) { }

        public void SeekToChapter(JDXChapter chapter) { }
    }
}
