using System;
using System.Globalization;

namespace Cydevex.Voices
{
    /// <summary>
    /// 音声の言語を表します。SAPIVoiceLanguages のカタログの 1 項目です。
    /// </summary>
    public class VoiceLanguage
    {
        public string DisplayName { get; set; }

        public string Code { get; set; }

        public string ThreeLetterCode { get; set; }

        /// <summary>
        /// Null when the runtime does not know Code.
        /// </summary>
        public CultureInfo Culture { get; set; }

        public bool PinyinSupported { get; set; }

        /// <summary>
        /// 指定したカルチャー（ja-JP、zh-TW など）またはその親のいずれかがこの言語のカルチャーであるかを返します。
        /// For example ja-JP matches ja, and zh-TW matches zh-Hant through its parents.
        /// </summary>
        public bool IsSame(CultureInfo c)
        {
            if (this.Culture == null) return false;
            for (var p = c; p != null && !string.IsNullOrEmpty(p.Name); p = p.Parent)
            {
                if (StringComparer.OrdinalIgnoreCase.Equals(p.Name, this.Culture.Name)) return true;
            }
            return false;
        }

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
