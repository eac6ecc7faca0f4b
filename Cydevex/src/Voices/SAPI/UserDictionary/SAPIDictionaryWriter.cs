namespace Cydevex.Voices.SAPI.UserDictionary
{
    using System.Text;

    using Cydevex.Voices.Dictionary;
    using Cydevex.Voices.MS;
    using System.IO;
    using System.Linq;
    using System;

    public class SAPIDictionaryWriter : IDictionaryWriter
    {
        /// <summary>
        /// Writes one language's dictionary as a UTF-8 text file at the same path the reader uses.
        /// It writes one line per entry, then a final empty line. An existing file is overwritten.
        /// A missing folder is created first.
        /// </summary>
        private readonly VoiceLanguage language;

        private readonly IMSVoiceInitInfo setting;

        private readonly static char cSeparater = ' ';

        public SAPIDictionaryWriter(VoiceLanguage c, IMSVoiceInitInfo config)
        {
            language = c;
            setting = config;
        }
        public void Write(IVoiceDictionary d)
        {
            var path = GetPath();
            // 空の辞書はファイルがなければ作らない（あれば空にして書く）
            if (!d.Any() && !File.Exists(path))
                return;

            // The folder may not exist yet for a first save, so it is created before the file is
            // opened.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // false means overwrite, so entries deleted in memory disappear from the file.
            using (var fs = new StreamWriter(path, false, Encoding.UTF8))
            {
                foreach (var e in d)
                {
                    var s = CreateString(e);
                    fs.WriteLine(s);
                }
                fs.WriteLine();
            }
        }

        private string GetPath()
        {
            var lang = language.Code.ToLower();
            var filename = setting.DictPrefix + lang + setting.DictExtension;
            return Path.Combine(setting.DictFolder, filename);
        }

        /// <summary>
        /// Joins Word, Reading, Kind and Option with single spaces; for example, word W, reading R,
        /// Kind 0 and Option 0 give "W R 0 0".
        /// </summary>
        public string CreateString(VoiceDictionaryEntry e)
        {
            var sb = new StringBuilder();
            sb.Append(e.Word);
            sb.Append(cSeparater);

            sb.Append(e.Reading);
            sb.Append(cSeparater);

            sb.Append(e.Kind);
            sb.Append(cSeparater);

            sb.Append(e.Option);
            return sb.ToString();
        }
    }
}
