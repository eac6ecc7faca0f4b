/*
 * Loads the entries of one language's user dictionary from a file. The path is built from the
 * configured folder, prefix and extension with the lowercased language code. The file is opened
 * read-only and shared for reading, converted to text and parsed by DictionaryReader. A missing
 * file gives an empty sequence.
 */
namespace Cydevex.Voices.SAPI.UserDictionary
{
    using System.Collections.Generic;
    using Cydevex.Voices.Dictionary;
    using System.Linq;
    using Cydevex.Voices.MS;
    using System.IO;
    using Cydevex.IO;

    public class SAPIDictionaryReader : IDictionaryReader
    {
        private readonly VoiceLanguage language;

        private readonly IMSVoiceInitInfo setting;

        public SAPIDictionaryReader(VoiceLanguage lang, IMSVoiceInitInfo set)
        {
            language = lang;
            setting = set;
        }

        public IEnumerable<VoiceDictionaryEntry> GetEntries()
        {
            var path = GetPath();
            if (File.Exists(path))
            {
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (var t = fs.ReadAsText().ToTextReader())
                    {
                        using (var r = new DictionaryReader(t))
                        {
                            return r.GetEntries();
                        }
                    }
                }
            }
            return Enumerable.Empty<VoiceDictionaryEntry>();
        }

        private string GetPath()
        {
            // For example, code "EN" becomes "en" in the file name. The writer builds its path the
            // same way, so both use the same file.
            var lang = language.Code.ToLower();
            var filename = setting.DictPrefix + lang + setting.DictExtension;
            return Path.Combine(setting.DictFolder, filename);
        }
    }
}
