/*
 * ChapterSource groups the content of one chapter. That content is either a heading paragraph with
 * the paragraphs that follow it, a run of text with no heading, or a single table. The splitter
 * fills these properties. The methods read them to name the chapter, find its heading level and
 * list its paragraphs in order.
 */
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.JukeDoX;

namespace Cydevex.JukeDoX.Documents.Word.Chapter
{
	internal class ChapterSource
	{
		/// <summary>
		/// 見出し
		/// </summary>
        public Paragraph Headding { get; set; }

		/// <summary>
		/// テキスト
		/// </summary>
        public IList<Paragraph> Texts { get; set; }

		/// <summary>
		/// 表
		/// </summary>
        public Table Table { get; set; }

		/// <summary>
		/// 目次用の名称
		/// </summary>
		/// <returns>名称</returns>
        public string GetName()
        {
            // Only the first line of the heading text is used. A blank result gets the fixed
            // fallback name.
            var s = this.Headding?.InnerText;
            s = s.GetFirstLine();
            if (string.IsNullOrWhiteSpace(s))
            {
                s = "チャプター";
            }
            return s;
        }

		/// <summary>
		/// 見出しレベル
		/// </summary>
		public int? GetLevel()
		{
			// Null when there is no heading, as in text-only or table chapters.
			return this.Headding?.GetStyle().GetLevel();
		}

        //<summary>
        //段落があるのか
        //</summary>
        public bool IsParagraphsEmpty()
        {
            var headingEmpty = string.IsNullOrWhiteSpace(this.Headding?.InnerText);
            // Texts must be non-null here. An empty Texts list counts as empty.
            var textsEmpty = this.Texts.All(tp => string.IsNullOrWhiteSpace(tp.InnerText));
            return headingEmpty && textsEmpty;
        }

        //<summary>
        //段落列挙
        //</summary>
        public IEnumerable<Paragraph> GetParagraphs()
        {
            // Yields the heading first, when there is one, then the texts in order. The walk is
            // lazy.
            if (this.Headding != null)
            {
                yield return this.Headding;
            }
            foreach (var ph in this.Texts)
            {
                yield return ph;
            }
        }
    }
}
