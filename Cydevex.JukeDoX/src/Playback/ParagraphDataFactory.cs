/*
 * Creates paragraph data for one fixed chapter. The text of every chapter before this one is
 * concatenated once in the constructor and reused. Each Cteate call adds the text of the
 * paragraphs preceding the requested one and passes both context strings, with the splitter, to
 * ParagraphData.
 */
using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class ParagraphDataFactory : IParagraphDataFactory
    {
        readonly JDXChapter chapter;
        readonly DocumentFile file;
        readonly ITextSplitter splitter;
        /// <summary>
        /// Cached because it depends only on the file and chapter, not on which paragraph is
        /// requested.
        /// </summary>
        readonly string fileContext;

        public ParagraphDataFactory(DocumentFile file, JDXChapter chapter, ITextSplitter spl)
        {
            this.file = file;
            this.chapter = chapter;
            this.splitter = spl;
            this.fileContext = GetFileContext(file, chapter);
        }

        /// <summary>
        /// Empty when the chapter is first in the tree; holds every chapter when the chapter is not
        /// found.
        /// </summary>
        static string GetFileContext(DocumentFile file, JDXChapter chapter)
        {
            var cs = file.Document.ChapterTree.GetAllChapters();
            var trimmed = cs.TakeWhile(c => c != chapter);
            return string.Concat(trimmed.Select(c => c.ToString()));
        }

        static string GetChapterContext(JDXChapter chapter, Paragraph para)
        {
            var paras = chapter.ChapterSync.Paragraphs;
            // Reference comparison; a paragraph from another chapter yields the whole chapter's
            // text.
            var trimmed = paras.TakeWhile(p => p != para);
            return string.Concat(trimmed.Select(p => p.GetText()));
        }

        public IParagraphData Cteate(Paragraph para)
        {
            var chapterCon = GetChapterContext(this.chapter, para);
            // File context comes first, then chapter context; for example, chapters A and B before
            // C, and paragraphs p1 and p2 before p3, give A+B+p1+p2 for p3.
            var cont = this.fileContext + chapterCon;

            return new ParagraphData(para, chapterCon, cont, this.splitter);
        }
    }
}
