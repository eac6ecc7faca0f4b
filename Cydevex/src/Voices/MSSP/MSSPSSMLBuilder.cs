/*
 * Builds the prompt that the Microsoft.Speech synthesizer speaks from raw input text. GetPrompt
 * applies three steps in a fixed order: it deletes mute words, replaces dictionary words for the
 * voice's language with their readings, and wraps the result in an SSML prosody element whose
 * pitch comes from the voice setting. The mute and dictionary collections are supplied at
 * construction and are only read here.
 */
using Microsoft.Speech.Synthesis;
using System.Xml.Linq;
using Cydevex.JukeDoX.Voices.Mute;
using Cydevex.Voices.MS;
using Cydevex.Voices.SAPI.UserDictionary;

namespace Cydevex.Voices.MSSP
{
    internal class MSSPSSMLBuilder
    {
        private readonly SAPIDictionaryCollection dic;

        private readonly IMSVoice[] voices;

        private readonly MuteDictionary mute;

        public MSSPSSMLBuilder(IMSVoice[] voices, SAPIDictionaryCollection dic, MuteDictionary mute)
        {
            this.voices = voices;
            this.dic = dic;
            this.mute = mute;
        }

        /// <summary>
        /// The prompt uses the voice's culture and selects the voice by its IDName, so all of the
        /// appended markup is spoken by that one voice.
        /// </summary>
        public PromptBuilder GetPrompt(string text, IMSVoice v, IMSVoiceSetting setting)
        {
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
            // A null mute dictionary means nothing is removed, and the text passes through
            // unchanged.
            if (this.mute == null)
                return t;
            foreach (var e in this.mute)
            {
                // Each mute word is removed wherever it occurs, in collection order, before any
                // dictionary lookup, so a muted word never reaches the reading replacement.
                t = t.Replace(e.Word, "");
            }
            return t;
        }

        private string ReplaceDictionry(string src, VoiceLanguage language)
        {
            if (dic == null)
                return src;
            // A language with no dictionary in the collection leaves the text unchanged.
            if (!dic.Contains(language))
                return src;
            var d = dic[language];
            var newText = src;
            foreach (var e in d)
            {
                // Replacements run in collection order on the running result, so a later entry
                // also sees readings inserted by earlier ones.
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
        /// pitchIndex is one-based and expected in 1 to 5; for example, 3 is decremented to index
        /// 2, which gives "medium". The text is set as element content, so XML-special characters
        /// are escaped in the output rather than read as markup.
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
