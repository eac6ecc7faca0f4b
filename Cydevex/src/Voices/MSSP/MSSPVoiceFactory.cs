/*
 * Lists the installed Microsoft.Speech voices as IMSVoice objects when the init info enables this
 * engine. It wraps each enabled voice with the first known language that matches its culture, then
 * sorts the list by vendor and then by the culture's English name. If the engine is disabled, or
 * if any exception occurs while the voices are enumerated, the result is an empty array.
 */
using System;
using Microsoft.Speech.Synthesis;

namespace Cydevex.Voices.MSSP
{
    using Cydevex.Voices.MS;
    using System.Linq;
    using Cydevex.Voices.SAPI;

    /// <summary>
    /// MSSP声優のファクトリ。
    /// </summary>
    internal class MSSPVoiceFactory
    {
        private IMSVoiceInitInfo initinfo;

        public MSSPVoiceFactory(IMSVoiceInitInfo init)
        {
            initinfo = init;
        }

        public IMSVoice[] Create()
        {
            if (!initinfo.MSSPEnabled) return new IMSVoice[] { };
            try
            {
                // ToArray runs the whole query while the synthesizer is still open, because the
                // query is lazy and would otherwise run after disposal.
                using (var ss = new SpeechSynthesizer())
                {
                    return ss.GetInstalledVoices()
                             .Where(v => v.Enabled)
                             .Select(CreateVoice)
                             .OrderBy(v => v.Vendor)
                             .ThenBy(a => a.InstalledVoice.VoiceInfo.Culture.EnglishName)
                             .ToArray();
                }
            }
            catch (Exception)
            {
                return new MSSPVoice[] { };
            }
        }

        private MSSPVoice CreateVoice(InstalledVoice installedVoice)
        {
            var lang = GetLanguage(installedVoice);
            return new MSSPVoice(installedVoice, lang);
        }

        private VoiceLanguage GetLanguage(InstalledVoice installedVoice)
        {
            // Takes the first entry of the shared language list that reports the same culture. If
            // none matches, the result is VoiceLanguage's default value.
            return languages.FirstOrDefault(l => l.IsSame(installedVoice.VoiceInfo.Culture));
        }

        private static readonly SAPIVoiceLanguages languages = new SAPIVoiceLanguages();
    }
}
