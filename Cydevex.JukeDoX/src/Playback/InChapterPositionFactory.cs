/*
 * Picks the IInChapterPosition implementation that drives playback for each kind of request,
 * handing each the shared splitter and, for tables, the playback setting. Whole-document and
 * ordinary chapter reads walk chapter paragraphs. Table chapters and cells walk the selected table
 * cells. Caret and selection reads start at, or stay within, a given document position.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class InChapterPositionFactory
    {
        readonly ITextSplitter splitter;
        readonly IPlaybackSetting setting;

        public InChapterPositionFactory(ITextSplitter spl, IPlaybackSetting setting)
        {
            this.splitter = spl;
            this.setting = setting;
        }

        public IInChapterPosition CreateForAllDoc(DocumentFile file, JDXChapter chapter)
            => new SectionInChapterPosition(file, chapter, this.splitter);

        public IInChapterPosition CreateForSelectedChapter(DocumentFile file, JDXChapter chapter)
        {
            // Table chapters read their selected cells in the order the setting chooses; other
            // chapters are read paragraph by paragraph.
            if (chapter.IsTableChapter)
            {
                return new TableSectionInChapterPosition(file, chapter, this.splitter, this.setting);
            }
            else
            {
                return new SectionInChapterPosition(file, chapter, this.splitter);
            }
        }

        public IInChapterPosition CreateForCell(DocumentFile file, JDXChapter chapter)
            => new TableSectionInChapterPosition(file, chapter, this.splitter, this.setting);

        public IInChapterPosition CreateForCaret(ParagraphOffset po, DocumentFile file, JDXChapter chapter)
            => new CaretInChapterPosition(po, file, chapter, this.splitter);

        public IInChapterPosition CreateForSelection(DocumentRange dr, DocumentFile file)
            => new SelectionInChapterPosition(dr, file, this.splitter);
    }
}
