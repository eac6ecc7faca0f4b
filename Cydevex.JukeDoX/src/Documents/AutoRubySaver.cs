/*
 * Registers ruby readings found in documents into the speech dictionary of the selected SAPI
 * voice, when the reader setting allows it. TrySave checks the setting. RegisterSAPI resolves the
 * voice name to a language and that language to a dictionary, adds only words not already present,
 * saves the dictionary and returns the added entries.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.SAPI.UserDictionary;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents
{
    public class AutoRubySaver : IAutoRubySaver
    {
        private readonly ReaderSetting readersetting;
        private readonly IVoiceService voice;

        public AutoRubySaver(ReaderSetting readerset, IVoiceService voice)
        {
            this.readersetting = readerset;
            this.voice = voice;
        }

        /// <summary>
        /// ふりがな情報があったら、登録を試みる
        /// </summary>
        /// <returns></returns>
        public IList<VoiceDictionaryEntry> TrySave(IEnumerable<RubyInfo> rubies)
        {
            // When auto registration is off, the result is an empty array rather than null.
            if (!this.readersetting.AutoRegisterRuby) return new VoiceDictionaryEntry[0];
            return this.RegisterSAPI(rubies).ToArray();
        }

        /// <summary>
        /// 自動でSAPIに登録する
        /// </summary>
        /// <param name="rubies"></param>
        /// <returns></returns>
        private IList<VoiceDictionaryEntry> RegisterSAPI(IEnumerable<RubyInfo> rubies)
        {
            var sapiname = this.voice.SAPI.Setting.SAPIName;
            // If there is no voice name, or no language for it, the result is empty and no
            // dictionary is touched.
            if (string.IsNullOrWhiteSpace(sapiname)) return new VoiceDictionaryEntry[0];
            var lang = this.voice.SAPI.GetLanguage(sapiname);
            if (lang == null) return new VoiceDictionaryEntry[0];
            var dict = this.voice.SAPI.Dictionaries[lang];

            var list = new List<VoiceDictionaryEntry>(8);
            foreach (var ri in rubies)
            {
                if (dict.Contains(ri.Word)) continue;
                var entry = new VoiceDictionaryEntry()
                {
                    Word = ri.Word,
                    Reading = ri.Reading
                };
                // The list keeps the entry that Register returns, not the one built just above.
                list.Add(dict.Register(entry));
            }
            // The dictionary is saved once after the loop, even when every word was already
            // present.
            dict.Save();
            return list;
        }
    }
}
