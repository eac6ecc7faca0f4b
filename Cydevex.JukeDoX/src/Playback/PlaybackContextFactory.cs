using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Builds the playback context for each way of starting playback. The file list, the current
    /// file and its current chapter come from the document manager.
    /// </summary>
    class PlaybackContextFactory
    {
        private readonly DocumentManager doc;
        private readonly IPlaybackSetting setting;
        private readonly InChapterPositionFactory factory;

        public PlaybackContextFactory(DocumentManager doc, ITextSplitter spl, IPlaybackSetting setting)
        {
            this.doc = doc;
            this.setting = setting;
            this.factory = new InChapterPositionFactory(spl, setting);
        }

        public IPlaybackContext CreateFromFile(DocumentFile file)
        {
            return new AllDocPlaybackContext(file, this.doc.FileList, this.setting, this.factory);
        }

        public IPlaybackContext CreateFromCaret(DocumentFile file, ParagraphOffset po)
        {
            return new FromCaretPlaybackContext(po, file, file.Document.CurrentChapter, this.doc.FileList, this.setting, this.factory);
        }

        public IPlaybackContext CreateSelection(DocumentRange dr)
        {
            return this.CreateSelection(dr, false);
        }

        public IPlaybackContext CreateSelectionRepeat(DocumentRange dr)
        {
            return this.CreateSelection(dr, true);
        }

        private IPlaybackContext CreateSelection(DocumentRange dr, bool repeat)
        {
            var file = this.doc.CurrentFile;
            var pos = this.factory.CreateForSelection(dr, file);
            return new RangePlaybackContext(file, file.Document.CurrentChapter, pos, repeat);
        }

        /// <summary>
        /// Reads the selected range of the current chapter, which must be a table chapter.
        /// </summary>
        public IPlaybackContext CreateCells()
        {
            var file = this.doc.CurrentFile;
            var chapter = file.Document.CurrentChapter;
            return new RangePlaybackContext(file, chapter, this.factory.CreateForCell(file, chapter), false);
        }
    }
}
