/*
 * Finds Aozora-style ruby annotations in plain text: a run of characters in a fixed range followed
 * by a reading wrapped in one of the configured start and end markers. The constructor builds the
 * regex from the setting's marker pairs, and GetRubies yields one word and reading pair per match,
 * with the markers removed from the reading.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.Ruby;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cydevex.JukeDoX.Documents.Texts.Text
{
    /// <summary>
    /// A pair of literal markers around a reading, read from the setting's TextAozoraRubyStyle.
    /// </summary>
    [Serializable]
    public struct AozoraRubyEnclosure
    {
        public string RubyStart { get; set; }
        public string RubyEnd { get; set; }
    }


    class TextRubyReader
    {
        private readonly string text;
        private readonly ITextReaderSetting setting;
        private readonly Regex rubyReg;
        private readonly Regex rubyInfoReg;

        public TextRubyReader(string text, ITextReaderSetting setting)
        {
            this.text = text;
            this.setting = setting;

            // One alternative per enclosure pair, its markers matched literally. The lazy match
            // stops at the first end marker, so adjacent rubies are not merged.
            var regs = setting.TextAozoraRubyStyle.Select(s => string.Format("({0}.+?{1})", Regex.Escape(s.RubyStart), Regex.Escape(s.RubyEnd)));
            var reg = string.Join("|", regs);
            var aozoraReg = string.Format(@"(?<r>{0})", reg);
            this.rubyReg = new Regex(aozoraReg);

            // The word range starts at U+3100, so it takes kanji but not hiragana or katakana, and
            // it includes surrogate halves so characters outside the BMP count. Being greedy, it
            // takes the whole run before the reading, so "ひらがな漢字" followed by a reading gives the
            // word "漢字".
            var fullReg = string.Format(@"(?<w>[\u3100-\uFF00\uD800-\uDFFF]+){0}", aozoraReg);
            this.rubyInfoReg = new Regex(fullReg);
        }

        public IEnumerable<RubyInfo> GetRubies()
        {
            // Matches do not overlap and are taken left to right; a word annotated twice yields
            // two equal entries.
            var m = this.rubyInfoReg.Matches(this.text);

            foreach (var item in m.OfType<Match>())
            {
                var ws = item.Groups["w"];
                var r = item.Groups["r"];

                var info = new RubyInfo();
                info.Word = ws.Value;
                info.Reading = this.DeleteClosure(r.Value);

                yield return info;
            }
        }

        private string DeleteClosure(string value)
        {
            var val = value;

            foreach (var item in this.setting.TextAozoraRubyStyle)
            {
                // Every configured marker is removed anywhere in the reading, not only the pair
                // that matched.
                val = val.Replace(item.RubyStart, "");
                val = val.Replace(item.RubyEnd, "");
            }

            return val;
        }
    }
}
