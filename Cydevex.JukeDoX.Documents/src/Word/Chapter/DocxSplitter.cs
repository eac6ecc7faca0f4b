/*
 * Splits a Word body into chapters. Split picks one of two modes from the settings. One mode
 * flattens every outermost paragraph, including those inside tables. The other walks the body's
 * direct children, so each table becomes its own chapter and the paragraph runs between tables are
 * split separately. Both modes end in SplitParagraph, where a heading with a level no greater than
 * the configured depth starts a new chapter, and deeper headings and plain text stay inside the
 * current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.JukeDoX;

namespace Cydevex.JukeDoX.Documents.Word.Chapter
{
    internal class DocxSplitter
    {
        /// <summary>
        /// 設定
        /// </summary>
        private readonly IDocxReaderSetting setting;

        public DocxSplitter(IDocxReaderSetting setting)
        {
            this.setting = setting;
        }

        /// <summary>
        /// 区切る
        /// </summary>
        /// <param name="body">本文</param>
        public IEnumerable<ChapterSource> Split(Body body)
        {
            if (!setting.DocxTableAsTable)
            {
                return SplitAllParagraph(body, setting.DocxHeaddingDepth);
            }
            return SplitTableEnabled(body, setting.DocxHeaddingDepth);
        }

        /// <summary>
        /// すべて段落として扱う
        /// </summary>
        public static IEnumerable<ChapterSource> SplitAllParagraph(Body b, int maxlevel)
        {
            // WordMLでは、Body直下にParagraphがあることもあれば表があることもあり、表の中にParagraphがあることもある。
            // ここではすべての段落を取り出し、段落の内部にある段落は除外する。
            var paras = b.Descendants<Paragraph>().Where(p => !p.Ancestors<Paragraph>().Any()).ToList();
            return SplitParagraph(paras, maxlevel);
        }

        /// <summary>
        /// 表があるならそれは1章とする
        /// </summary>
        public static IEnumerable<ChapterSource> SplitTableEnabled(Body b, int maxlevel)
        {
            IEnumerable<OpenXmlElement> elements = b.Elements();
            while (elements.Any())
            {
                // Takes the run of elements before the next table. OfType keeps only the
                // paragraphs from it, so other direct children of the body are left out of every
                // chapter. Heading grouping restarts for each run, so text right after a table
                // forms a chapter without a heading. Example: P, P, Table, Table, P gives the
                // chapters from the first two paragraphs, then one chapter per table, then the
                // chapters from the last paragraph.
                var nottables = elements.TakeWhile(e => !(e is Table)).ToArray();
                var ps = nottables.OfType<DocumentFormat.OpenXml.Wordprocessing.Paragraph>();
                foreach (var c in SplitParagraph(ps, maxlevel))
                {
                    yield return c;
                }
                elements = elements.Skip(nottables.Length);
                var tables = elements.TakeWhile(e => e is Table).ToArray();
                var tbs = tables.OfType<Table>();
                foreach (var tb in tbs)
                {
                    // A table chapter sets only Table. Headding and Texts stay null.
                    yield return new ChapterSource()
                    {
                        Table = tb
                    };
                }
                // Both runs are skipped before the loop repeats. The loop ends when no elements
                // remain.
                elements = elements.Skip(tables.Length);
            }
        }

        /// <summary>
        /// 段落を読む
        /// </summary>
        /// <param name="paras">段落達</param>
        /// <param name="maxlevel">章にする見出しレベル</param>
        private static IEnumerable<ChapterSource> SplitParagraph(IEnumerable<Paragraph> paras, int maxlevel)
        {
            var ps = paras;
            // Leading paragraphs before the first heading form a chapter with no heading.
            var fnh = InitFirstNoHeadingBlock(ps);
            if (fnh != null)
            {
                yield return new ChapterSource()
                {
                    Texts = fnh
                };
                ps = ps.Skip(fnh.Count);
            }
            while (true)
            {
                // Every paragraph reached here starts a chapter. The first one is a heading of any
                // level, and later ones are headings that IsFollower rejected. Example with
                // maxlevel 2: text, H1, text, H3, text, H2 gives three chapters. They are [text],
                // then H1 with [text, H3, text], then H2 with no texts.
                var f = ps.FirstOrDefault();
                if (f == null)
                {
                    break;
                }
                var chp = new ChapterSource();
                chp.Headding = f;
                ps = ps.Skip(1);
                chp.Texts = ps.TakeWhile(p => IsFollower(p, maxlevel)).ToList();
                yield return chp;
                // Skipping the counted followers puts the next chapter heading, if any, at the
                // front.
                ps = ps.Skip(chp.Texts.Count);
            }
        }

        /// <summary>
        /// 最初の見出しより前の段落から作る
        /// </summary>
        /// <param name="paras">段落</param>
        private static IList<Paragraph> InitFirstNoHeadingBlock(IEnumerable<Paragraph> paras)
        {
            // Returns null rather than an empty list when the first paragraph is a heading or
            // there are no paragraphs.
            var take = paras.TakeWhile(tp => !tp.GetStyle().IsHeading());
            if (!take.Any())
            {
                return null;
            }
            return take.ToList();
        }

        /// <summary>
        /// 付き従う段落化
        /// </summary>
        private static bool IsFollower(Paragraph p, int maxlevel)
        {
            // Plain paragraphs and headings deeper than maxlevel stay in the current chapter. A
            // heading at level maxlevel or shallower ends it.
            var s = p.GetStyle();
            if (!s.IsHeading())
            {
                return true;
            }
            var l = s.GetLevel();
            if (l > maxlevel)
            {
                return true;
            }
            return false;
        }
    }
}
