/*
 * Builds paragraph data for a selected range that may cross chapters. For each paragraph it finds
 * the owning chapter by searching every chapter's paragraph list. It then builds context from the
 * chapters before that one and from the paragraphs before this one within it. The result is
 * wrapped in LimitedParagraphData together with the range.
 */
using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    class LimiterParagraphDataFactory : IParagraphDataFactory
    {
        readonly DocumentFile file;
        readonly DocumentRange range;
        readonly ITextSplitter splitter;

        public LimiterParagraphDataFactory(DocumentFile file, DocumentRange dr, ITextSplitter spl)
        {
            this.file = file;
            this.range = dr;
            this.splitter = spl;
        }

        /// <summary>
        /// Looks the paragraph's chapter up again and concatenates the ToString of each chapter
        /// before it. This is recomputed on every call, since the chapter differs per paragraph.
        /// </summary>
        static string GetFileContext(DocumentFile file, Paragraph para)
        {
            var chapters = file.Document.ChapterTree.GetAllChapters().ToArray();
            var firstC = GetChapter(para, chapters);
            var trimmed = chapters.TakeWhile(c => c != firstC);
            return string.Concat(trimmed.Select(c => c.ToString()));
        }

        static string GetChapterContext(JDXChapter chapter, Paragraph para)
        {
            var paras = chapter.ChapterSync.Paragraphs;
            var trimmed = paras.TakeWhile(p => p != para);
            return string.Concat(trimmed.Select(p => p.GetText()));
        }

        /// <summary>
        /// Linear search over every chapter's paragraphs, where the first chapter holding para wins
        /// and null means none holds it.
        /// </summary>
        static JDXChapter GetChapter(Paragraph para, System.Collections.Generic.IEnumerable<JDXChapter> chapters)
        {
            return chapters.FirstOrDefault(c => c.ChapterSync.Paragraphs.Contains(para));
        }

        public IParagraphData Cteate(Paragraph para)
        {
            // The chapter is found per paragraph rather than fixed, because a selection can start
            // in one chapter and end in another.
            var chapter = GetChapter(para, this.file.Document.ChapterTree.GetAllChapters());

            var chapterCon = GetChapterContext(chapter, para);
            var fileCon = GetFileContext(this.file, para);
            var cont = fileCon + chapterCon;

            // The range goes along with both contexts so the paragraph data can be restricted to
            // the selected part.
            return new LimitedParagraphData(para, range, chapterCon, cont, this.splitter);
        }
    }
}
