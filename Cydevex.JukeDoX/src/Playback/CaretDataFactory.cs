/*
 * Builds the reading data for each paragraph of a chapter whose playback starts at a caret. Each
 * paragraph gets two context strings. The first is the text of every chapter listed before this
 * chapter in the document's chapter tree, computed once in the constructor. The second is the text
 * of the paragraphs before the requested one within the chapter. The paragraph holding the caret
 * is built from the caret's ParagraphOffset instead of the bare paragraph.
 */
using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class CaretDataFactory : IParagraphDataFactory
    {
        readonly ParagraphOffset caret;
        readonly JDXChapter chapter;
        readonly DocumentFile file;
        readonly ITextSplitter splitter;
        readonly string fileContext;

        public CaretDataFactory(ParagraphOffset caret, DocumentFile file, JDXChapter chapter, ITextSplitter spl)
        {
            this.caret = caret;
            this.file = file;
            this.chapter = chapter;
            this.splitter = spl;
            this.fileContext = GetFileContext(file, chapter);
        }

        /// <summary>
        /// Concatenates the ToString of each chapter ahead of the given one. If the chapter is not
        /// in the tree, TakeWhile never stops and every chapter is included.
        /// </summary>
        static string GetFileContext(DocumentFile file, JDXChapter chapter)
        {
            var cs = file.Document.ChapterTree.GetAllChapters();
            var trimmed = cs.TakeWhile(c => c != chapter);
            return string.Concat(trimmed.Select(c => c.ToString()));
        }

        /// <summary>
        /// Joins the text of the chapter's paragraphs that precede para. This is empty for the
        /// first paragraph, and for a paragraph the chapter does not hold it is the whole chapter's
        /// text.
        /// </summary>
        static string GetChapterContext(JDXChapter chapter, Paragraph para)
        {
            var paras = chapter.ChapterSync.Paragraphs;
            var trimmed = paras.TakeWhile(p => p != para);
            return string.Concat(trimmed.Select(p => p.GetText()));
        }

        public IParagraphData Cteate(Paragraph para)
        {
            // Reference comparison with the caret's paragraph, so only that one paragraph gets
            // data built from the caret offset.
            if (para == this.caret.Paragraph)
            {
                var chapterCon = GetChapterContext(this.chapter, para);
                var cont = this.fileContext + chapterCon;
                return new ParagraphData(this.caret, chapterCon, cont, this.splitter);
            }
            else
            {
                var chapterCon = GetChapterContext(this.chapter, para);
                var cont = this.fileContext + chapterCon;

                return new ParagraphData(para, chapterCon, cont, this.splitter);
            }
        }
    }
}
