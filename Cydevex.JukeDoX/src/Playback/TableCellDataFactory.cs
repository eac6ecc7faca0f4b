using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Builds paragraph data for table cells. The chapter context is the text of the cells before
    /// the cell in the order the table is read, and the file-level part is cached for the chapter.
    /// </summary>
    class TableCellDataFactory : IParagraphDataFactory
    {
        readonly JDXChapter chapter;
        readonly ITextSplitter splitter;
        readonly IPlaybackSetting setting;
        readonly string fileContext;

        public TableCellDataFactory(DocumentFile file, JDXChapter chapter, ITextSplitter spl, IPlaybackSetting setting)
        {
            this.chapter = chapter;
            this.splitter = spl;
            this.setting = setting;
            this.fileContext = string.Concat(file.Document.ChapterTree.GetAllChapters().TakeWhile(c => c != chapter).Select(c => c.ToString()));
        }

        public IParagraphData Cteate(Paragraph para)
        {
            var table = this.chapter.Table;
            var cells = this.setting.TableReadMode == TableReadMode.Horizontal ? table.GetAllHorizontal() : table.GetAllVertical();
            var before = cells.Select(c => this.chapter.ChapterSync.Get(c)).TakeWhile(p => p != para);
            var chapterCon = string.Concat(before.Select(p => p.GetText()));

            return new ParagraphData(para, chapterCon, this.fileContext + chapterCon, this.splitter);
        }
    }
}
