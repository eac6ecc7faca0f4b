/*
 * Extension helpers that get a paragraph's document part, style and text from the OpenXML tree.
 * GetStyle climbs to the outermost Document to reach the main part, then looks up the paragraph's
 * style id among paragraph-type styles. GetRuns keeps only runs whose nearest paragraph is this
 * one, so runs in nested paragraphs are left out. GetText drops runs inside ruby content, which
 * keeps the base text. GetTextInRuby drops runs inside the ruby base, which keeps the reading.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.Word
{
    /// <summary>
    /// Paragraphクラスの拡張メソッド
    /// </summary>
    public static class ParagraphExtension
    {
        /// <summary>
        /// メインドキュメントを返す
        /// </summary>
        public static MainDocumentPart GetMainDocumentPart(this Paragraph p) =>
            p.Ancestors<Document>().LastOrDefault()?.MainDocumentPart;

        /// <summary>
        /// Paragraph配下のRunを返す
        /// </summary>
        /// <param name="p">段落</param>
        /// <returns>ランの列挙</returns>
        public static IEnumerable<Run> GetRuns(this Paragraph p) =>
            p.Descendants<Run>()
                .Where(r => r.Ancestors<Paragraph>().FirstOrDefault() == p);

        /// <summary>
        /// Paragraphに対応したStyleを返す。
        /// 取得できない場合はnull
        /// </summary>
        public static Style GetStyle(this Paragraph p)
        {
            // A null paragraph, missing properties or a missing style id all end in the blank
            // check below.
            var id = p?.ParagraphProperties?.ParagraphStyleId?.Val;
            if (string.IsNullOrWhiteSpace(id))
            {
                return null;
            }
            // A paragraph with no Document ancestor has no main part, so no style can be found.
            var mdp = GetMainDocumentPart(p);
            if (mdp == null) return null;
            // The type check stops a character or table style with the same id from matching. If
            // several match, the first wins.
            return mdp.GetStyles()
                .Where(s => s.Type?.HasValue == true)
                .Where(s => s.Type.Value == StyleValues.Paragraph)
                .Where(s => s.StyleId?.HasValue == true)
                .Where(s => s.StyleId.Value == id)
                .FirstOrDefault();
        }

        /// <summary>
        /// Paragraphに含まれるテキストを返す
        /// </summary>
        public static IEnumerable<string> GetText(this Paragraph p) =>
            p.GetRuns()
                .Where(r => !r.Ancestors<RubyContent>().Any())
                .SelectMany(r => r.Elements<Text>())
                .Select(r => r.InnerText);

        /// <summary>
        /// Paragraphに含まれるテキストを返す
        /// </summary>
        public static IEnumerable<string> GetTextInRuby(this Paragraph p) =>
            p.GetRuns()
                .Where(r => !r.Ancestors<RubyBase>().Any())
                .SelectMany(r => r.Elements<Text>())
                .Select(r => r.InnerText);
    }
}
