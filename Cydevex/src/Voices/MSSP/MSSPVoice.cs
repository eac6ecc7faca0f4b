/*
 * Wraps one installed Microsoft.Speech voice together with the language chosen for it by the
 * factory. It reads the vendor name once, at construction, from the voice's additional info.
 * Culture, IDName and DisplayName are read live from the installed voice's VoiceInfo. ToString
 * returns the display name, which is built from the ID name, the culture's display name and a
 * gender label.
 */
using System.Globalization;
using Microsoft.Speech.Synthesis;

namespace Cydevex.Voices.MSSP
{
    using Cydevex.Voices.MS;

    /// <summary>
    /// MSSP声優。
    /// </summary>
    public class MSSPVoice : IMSVoice
    {
        /// <summary>
        /// 構築。
        /// </summary>
        /// <param name="iv">インストール済みの声優</param>
        /// <param name="lang">声優の言語</param>
        public MSSPVoice(InstalledVoice iv, VoiceLanguage lang)
        {
            this.InstalledVoice = iv;
            this.Language = lang;

            var key = "Vendor";
            string value = "";
            // If the voice has no "Vendor" entry, Vendor becomes an empty string, which the
            // factory then sorts ahead of named vendors.
            if (iv.VoiceInfo.AdditionalInfo.TryGetValue(key, out value))
            {
                this.Vendor = value;
            }
            else
            {
                this.Vendor = "";
            }
        }

        /// <summary>
        /// このボイスのカルチャー
        /// </summary>
        public CultureInfo Culture
        {
            get { return InstalledVoice.VoiceInfo.Culture; }
        }


        /// <summary>
        /// 表示用名前。
        /// </summary>
        public string DisplayName
        {
            // For example, a voice with ID name N, a culture whose display name is C, and female
            // gender gives "N_C_女性". The culture part follows the current UI language.
            get
            {
                var culture = this.Culture.DisplayName;
                var id = IDName;
                var gender = GetGenderString(InstalledVoice.VoiceInfo.Gender);
                return $"{id}_{culture}_{gender}";
            }
        }

        /// <summary>
        /// ID名。
        /// </summary>
        public string IDName
        {
            get { return InstalledVoice.VoiceInfo.Name; }
        }

        public MSVoiceType EngineType => MSVoiceType.MSSP;

        /// <summary>
        /// このボイスの言語
        /// </summary>
        public VoiceLanguage Language { get; private set; }

        public InstalledVoice InstalledVoice { get; private set; }

        public string Vendor { get; }

        private static string GetGenderString(VoiceGender g)
        {
            // Every VoiceGender value not listed here falls back to "その他".
            switch (g)
            {
                case VoiceGender.NotSet:
                    return "未設定";
                case VoiceGender.Male:
                    return "男性";
                case VoiceGender.Female:
                    return "女性";
                case VoiceGender.Neutral:
                    return "中性";
                default:
                    return "その他";
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
