/*
 * Plays from a caret position. It starts at the caret's file, chapter and paragraph offset, then
 * moves on through the following chapters with file, chapter and in-chapter layers. A file change
 * rebuilds the chapter position from the file alone and then rebuilds the in-chapter position; a
 * chapter change rebuilds only the in-chapter position. Continue advances by piece, then by
 * chapter, and returns false at the end of the last chapter without moving to another file. The
 * caret's file and chapter are kept to decide which chapter is reported as the target.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Playback
{
    class FromCaretPlaybackContext : IPlaybackContext
    {
        private readonly IPlaybackSetting setting;
        private readonly DocumentFile caretFile;
        private readonly JDXChapter caretChapter;
        /// <summary>
        /// The caret offset is kept for the lifetime of the context and handed to the factory on
        /// every rebuild, not only the first.
        /// </summary>
        private readonly ParagraphOffset po;
        private readonly InChapterPositionFactory factory;

        public FromCaretPlaybackContext(ParagraphOffset po, DocumentFile file, JDXChapter chapter, DocumentFileCollection files, IPlaybackSetting setting, InChapterPositionFactory f)
        {
            this.setting = setting;
            this.factory = f;

            this.caretFile = file;
            this.caretChapter = chapter;

            this.po = po;

            this.FilePos = new FilePlaybackPosition(file, files, setting);
            // Only this first chapter position is built from the caret; a rebuild after a file
            // change starts from the file alone.
            this.ChapterPos = new ChapterPlaybackPosition(po, file, chapter, setting);
            this.InChapterPos = this.factory.CreateForCaret(po, file, this.ChapterPos.Current);

            this.FilePos.FilePositionChanged += this.FilePos_FilePositionChanged;
            this.ChapterPos.ChapterPositionChanged += this.ChapterPos_ChapterPositionChanged;
        }

        private void FilePos_FilePositionChanged(object sender, PositionChangedEventArgs e)
        {
            this.UpdateChapterPos();
            // The order matters: the in-chapter rebuild reads ChapterPos.Current, so the chapter
            // position for the new file has to exist first.
            this.UpdatenInChapterPos();
        }

        private void ChapterPos_ChapterPositionChanged(object sender, PositionChangedEventArgs e)
        {
            this.UpdatenInChapterPos();
        }

        private void UpdateChapterPos()
        {
            var file = this.FilePos.Current;

            if (this.ChapterPos != null)
            {
                // Unhooking the old chapter position stops a discarded instance from driving
                // rebuilds.
                this.ChapterPos.ChapterPositionChanged -= this.ChapterPos_ChapterPositionChanged;
            }
            this.ChapterPos = new ChapterPlaybackPosition(file, this.setting);
            this.ChapterPos.ChapterPositionChanged += this.ChapterPos_ChapterPositionChanged;
        }

        private void UpdatenInChapterPos()
        {
            var file = this.FilePos.Current;
            var chapter = this.ChapterPos.Current;

            // The factory gets the caret offset together with whichever file and chapter are
            // current now; here the file comes from FilePos.Current.
            this.InChapterPos = this.factory.CreateForCaret(this.po, file, chapter);
        }

        private FilePlaybackPosition FilePos { get; }

        private ChapterPlaybackPosition ChapterPos { get; set; }

        private IInChapterPosition InChapterPos { get; set; }

        public DocumentFile TargetDocument { get { return this.FilePos.Current; } }

        public IList<DocumentFile> TargetDocuments { get { return this.FilePos.Files; } }

        public JDXChapter TargetChapter
        {
            get
            {
                // While still in the caret's file, if the caret had no chapter or sat in the dummy
                // root, the whole document counts as the target. In every other case, including
                // any other file, the chapter position's current chapter is reported.
                if (this.caretFile == this.TargetDocument)
                {
                    if (this.caretChapter == null || this.caretChapter == this.TargetDocument.Document.DummyRootChapter)
                    {
                        return this.TargetDocument.Document.DummyRootChapter;
                    }
                }

                return this.ChapterPos.Current;
            }
        }

        public TextToRead GetTextToRead()
        {
            return this.InChapterPos.Current;
        }

        public bool Continue()
        {
            if (this.MoveNextPosition()) { return true; }

            if (this.MoveNextChapter())
            {
                this.MoveStartPosition();
                return true;
            }

            // There is no repeat branch, so reaching the end of the last chapter returns false and
            // never moves to another file.
            return false;
        }

        public bool MoveNextFile(bool loop)
        {
            if (this.FilePos.MoveNext()) { return true; }

            // With loop true, running off the end wraps to the first file; with loop false, false
            // is returned without calling MoveToStart.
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
            // A seek to the chapter already reported as the target is skipped; with the dummy root
            // as the target, a seek to the root does nothing.
            if(this.TargetChapter == chapter) { return; }

            this.ChapterPos.Seek(chapter);
        }
    }
}
