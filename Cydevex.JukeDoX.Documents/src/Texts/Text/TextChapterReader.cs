/*
 * Turns one plain-text document into a single chapter whose paragraphs are sentence-sized pieces,
 * each held in its own Contents. Newlines are normalized first. If the text contains any "。", it
 * is split at "。" and pieces of 120 characters or more are split again at "、"; otherwise it is
 * split at "." and long pieces again at ",", "?" and "!". Each piece then keeps its Aozora-style
 * ruby markup, loses it, or loses it and has known words replaced by their readings, as the
 * setting's ruby mode chooses.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.Ruby;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace Cydevex.JukeDoX.Documents.Texts.Text
{
    class TextChapterReader
    {
        private readonly string name;
        private readonly string content;
        private readonly IList<RubyInfo> rubies;
        private readonly ITextReaderSetting setting;

        public TextChapterReader(string name, string content, IList<RubyInfo> rubies, ITextReaderSetting setting)
        {
            this.name = name;
            this.content = content;
            this.rubies = rubies;
            this.setting = setting;
        }

        public IChapter Read(CancellationToken token)
        {
            // ToList builds every piece here, so a cancellation surfaces from Read as
            // OperationCanceledException; the chapter name is the first line of the given name,
            // trimmed.
            return new DocumentChapter()
            {
                HasParagraphs = true,
                HasTables = false,
                Name = this.name.GetFirstLine().Trim(),
                Level = default(int?),
                Paragraphs = new Paragraphs(this.GetContents(token).ToList()),
            };
        }


        private IEnumerable<Contents> GetContents(CancellationToken token)
        {
            var src = this.content.NormalizeNewLine(NewLine.System);

            return this.SplitAuto(src, token);
        }

        private IEnumerable<Contents> SplitAuto(string src, CancellationToken token)
        {
            // A single "。" anywhere picks the Japanese rules for the whole text.
            if(src.Contains("。"))
            {
                return SplitJapanese(src, token);
            }

            return SplitiForegin(src, token);
        }

        private IEnumerable<Contents> SplitJapanese(string src, CancellationToken token)
        {
            return src.SplitKeepAfter("。").SelectMany(MoreSplitJapanese).Select(s => this.GetContents(s, token));
        }

        private IEnumerable<string> MoreSplitJapanese(string s)
        {
            // A 150-character sentence is split again at "、"; one of 119 characters stays whole.
            if(s.Length >= 120)
            {
                return s.SplitKeepAfter("、");
            }

            return new[] { s };
        }

        private IEnumerable<Contents> SplitiForegin(string src, CancellationToken token)
        {
            return src.SplitKeepAfter(".").SelectMany(MoreSplitForegin).Select(s => this.GetContents(s, token));
        }

        private IEnumerable<string> MoreSplitForegin(string s)
        {
            if (s.Length >= 120)
            {
                return s.SplitKeepAfter(",", "?", "!");
            }

            return new[] { s };
        }

        private IEnumerable<Contents> GetParagraphs(string source, CancellationToken token)
        {
            return source.SplitKeepAfter(this.setting.TextParagraphSplitSign).Select(s => this.GetContents(s, token));
        }

        private IEnumerable<Contents> GetParagraph(string src, CancellationToken token)
        {
            Contents paragraph = this.GetContents(src, token);
            
            yield return paragraph;
        }

        private Contents GetContents(string src, CancellationToken token)
        {
            // Checked once per piece, so a long text can stop between pieces.
            token.ThrowIfCancellationRequested();

            switch (this.setting.TextAozoraRubyMode)
            {
                case TextAozoraRubyMode.OverWrite:
                    return this.CreateRubyReplacesContent(src);


                case TextAozoraRubyMode.Delete:
                    return this.CreateRubyDeletedContent(src);


                case TextAozoraRubyMode.DoNothing:
                default:
                    return CteateContent(src);

            }
        }

        /// <summary>
        /// With 漢字→かんじ among the rubies and 《 and 》 as a configured pair, "漢字《かんじ》と漢字" first loses
        /// the bracketed reading and then becomes "かんじとかんじ". Every occurrence of a known word is
        /// replaced, with or without markup, one ruby after another in list order.
        /// </summary>
        private Contents CreateRubyReplacesContent(string src)
        {
            // RubyStart and RubyEnd are matched literally.
            var regs = this.setting.TextAozoraRubyStyle.Select(t => $@"(?:{Regex.Escape(t.RubyStart)}.+?{Regex.Escape(t.RubyEnd)})");

            var reg = string.Join("|", regs);

            // .+? needs at least one character and does not cross a line break, so an empty pair,
            // or markup split over two lines, stays in the text.
            var cont = Regex.Replace(src, reg, "");

            foreach (var item in this.rubies)
            {
                cont = cont.Replace(item.Word, item.Reading);
            }

            var c = new Contents();
            c.AppendText(cont);

            return c;
        }

        /// <summary>
        /// Keeps the base words and only strips the bracketed readings, so "漢字《かんじ》" becomes "漢字".
        /// </summary>
        private Contents CreateRubyDeletedContent(string src)
        {
            var regs = this.setting.TextAozoraRubyStyle.Select(t => $@"(?:{Regex.Escape(t.RubyStart)}.+?{Regex.Escape(t.RubyEnd)})");

            var reg = string.Join("|", regs);

            var cont = Regex.Replace(src, reg, "");

            var c = new Contents();
            c.AppendText(cont);

            return c;
        }

        /// <summary>
        /// Used for DoNothing and any unlisted mode; ruby markup stays in the text.
        /// </summary>
        private static Contents CteateContent(string src)
        {
            var c = new Contents();
            c.AppendText(src);

            return c;
        }

    }
}
