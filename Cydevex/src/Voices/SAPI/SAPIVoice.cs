/*
 * Wraps one enabled System.Speech installed voice together with the language chosen for it,
 * reading the vendor once at construction and deriving the culture, identifier and a composite
 * display label from the voice's VoiceInfo on each access.
 */
using Cydevex.Voices.MS;
using System.Speech.Synthesis;

namespace Cydevex.Voices.SAPI {
    public class SAPIVoice :  IMSVoice{
        public SAPIVoice(InstalledVoice iv, VoiceLanguage language) {
            this.InstalledVoice = iv;
            this.Language = language;
            var key = "Vendor";
            var value = "";
            // A voice whose AdditionalInfo has no "Vendor" entry gets an empty string, so Vendor
            // is never null for sorting.
            if (iv.VoiceInfo.AdditionalInfo.TryGetValue(key, out value)) {
                Vendor = value;
            } else {
                Vendor = "";
            }
        }

        public System.Globalization.CultureInfo Culture {
            get {
                return InstalledVoice.VoiceInfo.Culture;
            }
        }

        public string DisplayName {
            get {
                var culture = Culture.DisplayName;
                var name = this.IDName;
                var genderStr = GetGenderString(InstalledVoice.VoiceInfo.Gender);
                // Joins three parts with underscores, for example a voice name, its culture's
                // display name and the gender label for a female voice.
                return $"{name}_{culture}_{genderStr}";
            }
        }

        public string IDName {
            get {
                return InstalledVoice.VoiceInfo.Name;
            }
        }

        public VoiceLanguage Language { get; private set; }

        public MSVoiceType EngineType {
            get {
                return MSVoiceType.SAPI;
            }
        }

        public InstalledVoice InstalledVoice { get; private set; }

        public string Vendor { get; }

        private static string GetGenderString(VoiceGender g) {
            switch (g) {
                case VoiceGender.NotSet:
                    return "未設定";
                case VoiceGender.Male:
                    return "男性";
                case VoiceGender.Female:
                    return "女性";
                case VoiceGender.Neutral:
                    return "中性";
                default:
                    // Any VoiceGender value not named above falls back to this catch-all label.
                    return "その他";
            }
        }

        public override string ToString() {
            return this.DisplayName;
        }
    }
}
