/*
 * Builds the System.Speech prompt for a voice from raw input text in three fixed steps: mute words
 * are removed, words in the dictionary for the voice's language are replaced with their readings,
 * and the result is wrapped in an SSML prosody element carrying the configured pitch. The mute and
 * dictionary collections come in through the constructor and are only read.
 */
namespace Cydevex.Voices.SAPI
{
    using Cydevex.Voices.SAPI.UserDictionary;
    using Cydevex.Voices.MS;
    using System.Speech.Synthesis;
    using System.Xml.Linq;
    using Cydevex.JukeDoX.Voices.Mute;

    internal class SAPISSMLBuilder
    {
        private readonly SAPIDictionaryCollection dic;

        private readonly IMSVoice[] voices;

        private readonly MuteDictionary mute;

        public SAPISSMLBuilder(IMSVoice[] voices, SAPIDictionaryCollection dic, MuteDictionary mute)
        {
            this.voices = voices;
            this.dic = dic;
            this.mute = mute;
        }

        public PromptBuilder GetPrompt(string text, IMSVoice v, IMSVoiceSetting setting)
        {
            // The voice is started by IDName with its culture and ended after the markup, so that
            // one voice reads the whole text.
            var pb = new PromptBuilder(v.Culture);
            pb.StartVoice(v.IDName);
            var muted = Mute(text);
            var replaced = ReplaceDictionry(muted, v.Language);
            var txt = GetSsml(replaced, setting.SAPIPitch);
            pb.AppendSsmlMarkup(txt);
            pb.EndVoice();
            return pb;
        }

        private string Mute(string t)
        {
            // Without a mute dictionary, the text is returned as given.
            if (this.mute == null)
                return t;
            foreach (var e in this.mute)
            {
                // Every occurrence of each mute word is deleted, in collection order, and this
                // happens before the dictionary step.
                t = t.Replace(e.Word, "");
            }
            return t;
        }

        private string ReplaceDictionry(string src, VoiceLanguage language)
        {
            if (dic == null)
                return src;
            // When no dictionary exists for this language, no readings are applied.
            if (!dic.Contains(language))
                return src;
            var d = dic[language];
            var newText = src;
            foreach (var e in d)
            {
                // Each replacement works on the output of the previous one, so the order of
                // entries can change the result.
                newText = newText.Replace(e.Word, e.Reading);
            }
            return newText;
        }

        private readonly static string[] SsmlPitch = new string[]{
                   "x-low",
                    "low",
                    "medium",
                    "high",
                    "x-high"
        };

        /// <summary>
        /// The setting's pitch is one-based and expected to be from 1 to 5; for example, 5 becomes
        /// index 4, which gives "x-high". Setting Value escapes XML-special characters in the text,
        /// so they are not treated as markup.
        /// </summary>
        private string GetSsml(string text, int pitchIndex)
        {
            pitchIndex--;
            var pitch = SsmlPitch[pitchIndex];
            var el = new XElement(XNamespace.None.GetName("prosody"));
            el.SetAttributeValue(XNamespace.None.GetName("pitch"), pitch);
            el.Value = text;
            return el.ToString();
        }
    }
}
