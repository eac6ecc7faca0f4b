/*
 * Walks a whole document collection for playback as a three-level cursor: a file position over the
 * file list, a chapter position inside the current file, and an in-chapter position that the
 * factory builds for the current chapter. Each lower level is rebuilt when the level above it
 * reports a change. A file change replaces both the chapter and in-chapter positions, while a
 * chapter change replaces only the in-chapter one. Continue steps to the next piece, then the next
 * chapter, then, with repeat on, the next file, and returns false once nothing is left. The
 * reported target chapter is the document's dummy root chapter.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Voices;
using Cydevex.Voices;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Playback
{
    class AllDocPlaybackContext : IPlaybackContext
    {
        private readonly IPlaybackSetting setting;
        private readonly InChapterPositionFactory factory;

        public AllDocPlaybackContext(DocumentFile file, DocumentFileCollection filelist, IPlaybackSetting set, InChapterPositionFactory f)
        {
            this.setting = set;
            this.factory = f;

            // The three positions must be built in this order, since each one takes the current
            // item of the one before it as its starting point.
            this.FilePos = new FilePlaybackPosition(file, filelist, set);
            this.ChapterPos = new ChapterPlaybackPosition(this.FilePos.Current, this.setting);

            var c = this.ChapterPos.Current;
            this.InChapterPos = this.factory.CreateForAllDoc(file, c);

            // Handlers are attached only after all three positions exist, so building them
            // triggers no rebuild.
            this.FilePos.FilePositionChanged += this.FilePos_FilePositionChanged;
            this.ChapterPos.ChapterPositionChanged += this.ChapterPos_ChapterPositionChanged;
        }

        private void FilePos_FilePositionChanged(object sender, PositionChangedEventArgs e)
        {
            // The chapter position must be rebuilt first because UpdateInChapterPos reads
            // ChapterPos.Current and ChapterPos.File; in the reverse order the in-chapter position
            // would be built for the old file's chapter.
            this.UpdateChapterPos();
            this.UpdateInChapterPos();
        }

        private void ChapterPos_ChapterPositionChanged(object sender, PositionChangedEventArgs e)
        {
            this.UpdateInChapterPos();
        }

        private void UpdateChapterPos()
        {
            var file = this.FilePos.Current;

            if (this.ChapterPos != null)
            {
                // Detaching the old position's handler keeps a discarded chapter position from
                // still rebuilding the in-chapter position if it raises its event again.
                this.ChapterPos.ChapterPositionChanged -= this.ChapterPos_ChapterPositionChanged;
            }
            this.ChapterPos = new ChapterPlaybackPosition(file, this.setting);
            this.ChapterPos.ChapterPositionChanged += this.ChapterPos_ChapterPositionChanged;
        }

        private void UpdateInChapterPos()
        {
            var c = this.ChapterPos.Current;

            // The file is taken from ChapterPos, the same object the chapter came from, so the
            // factory gets a chapter together with its own file.
            this.InChapterPos = this.factory.CreateForAllDoc(this.ChapterPos.File, c);
        }

        private FilePlaybackPosition FilePos { get; }

        private ChapterPlaybackPosition ChapterPos { get; set; }

        private IInChapterPosition InChapterPos { get; set; }

        public DocumentFile TargetDocument { get { return this.FilePos.Current; } }

        public IList<DocumentFile> TargetDocuments { get { return this.FilePos.Files; } }

        public JDXChapter TargetChapter { get { return this.TargetDocument.Document.DummyRootChapter; } }

        public IList<JDXChapter> TargetChapters { get; }

        public TextToRead GetTextToRead()
        {
            return this.InChapterPos.Current;
        }

        public bool Continue()
        {
            // Fallback order: the next piece in the chapter, else the first piece of the next
            // chapter, else, with repeat on, the next file's first chapter and first piece. For
            // example, at the last piece of the last chapter of the last file with repeat on,
            // MoveNextFile(true) wraps to the first file.
            if (this.MoveNextPosition()) { return true; }

            if (this.MoveNextChapter())
            {
                this.MoveStartPosition();
                return true;
            }

            if (this.setting.RepeatMode == RepeatMode.On)
            {
                this.MoveNextFile(true);
                this.MoveStartChapter();
                this.MoveStartPosition();
                return true;
            }
            return false;
        }

        public bool MoveNextFile(bool loop)
        {
            if (this.FilePos.MoveNext()) { return true; }

            // With loop true, running off the end wraps to the opposite end; with loop false,
            // false is returned without calling MoveToStart.
            return loop && this.FilePos.MoveToStart();
        }

        public bool MoveNextChapter()
        {
            return this.ChapterPos.MoveNext();
        }

        public bool MoveNextPosition()
        {
            return this.InChapterPos.MoveNext();
        }

        public bool MovePrevFile(bool loop)
        {
            if (this.FilePos.MovePrev()) { return true; }

            return loop && this.FilePos.MoveToEnd();
        }

        public bool MovePrevChapter()
        {
            return this.ChapterPos.MovePrev();
        }

        public bool MovePrevPosition()
        {
            return this.InChapterPos.MovePrev();
        }

        public bool MoveStartFile()
        {
            return this.FilePos.MoveToStart();
        }

        public bool MoveLastFile()
        {
            return this.FilePos.MoveToEnd();
        }

        public bool MoveStartChapter()
        {
            return this.ChapterPos.MoveToStart();
        }

        public bool MoveLastChapter()
        {
            return this.ChapterPos.MoveToEnd();
        }

        public bool MoveStartPosition()
        {
            return this.InChapterPos.MoveToStart();
        }

        public bool MoveLastPosition()
        {
            return this.InChapterPos.MoveToEnd();
        }

        public void SeekToFile(DocumentFile file)
        {
            this.FilePos.Seek(file);
        }

        public void SeekToChapter(JDXChapter chapter)
        {
            // TargetChapter is always the dummy root here, so a seek to the root does nothing and
            // any other chapter is passed to the chapter position.
            if (this.TargetChapter == chapter) { return; }

            this.ChapterPos.Seek(chapter);
        }
    }
}
