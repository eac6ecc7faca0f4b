/*
 * Lists the enabled System.Speech voices as IMSVoice objects, each paired with the first matching
 * entry from a shared language table. The result is sorted by vendor and then by the culture's
 * English name.
 */
using Cydevex.Voices.MS;
using System;
using System.Linq;
using System.Speech.Synthesis;

namespace Cydevex.Voices.SAPI {
    class SAPIVoiceFactory {
        private IMSVoiceInitInfo init;

        public SAPIVoiceFactory(IMSVoiceInitInfo init) {
            this.init = init;
        }

        public IMSVoice[] Create() {
            try {
                using (var s = new SpeechSynthesizer()) {
                    // The synthesizer is only needed to enumerate voices and is disposed before
                    // the array is returned; OrderBy is stable, so voices with equal vendor and
                    // culture keep their installed order.
                    return s.GetInstalledVoices()
                        .Where(v => v.Enabled)
                        .Select(CreateVoice)
                        .OrderBy(v => v.Vendor)
                        .ThenBy(a => a.InstalledVoice.VoiceInfo.Culture.EnglishName)
                        .ToArray();
                }
            } catch (Exception) {
                // Any failure while enumerating or building voices yields an empty array instead
                // of an exception.
                return new SAPIVoice[0];
            }
        }

        private static readonly SAPIVoiceLanguages languages = new SAPIVoiceLanguages();

        private SAPIVoice CreateVoice(InstalledVoice installedVoice) {
            var lang = GetLanguage(installedVoice);
            return new SAPIVoice(installedVoice, lang);
        }

        private VoiceLanguage GetLanguage(InstalledVoice installedVoice) {
            // The first table entry whose IsSame accepts the voice culture wins; with no match the
            // voice gets VoiceLanguage's default value.
            return languages.FirstOrDefault(l => l.IsSame(installedVoice.VoiceInfo.Culture));
        }
    }
}
