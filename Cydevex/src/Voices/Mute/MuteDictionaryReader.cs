/*
 * Loads the mute dictionary's entries for MuteDictionary from a single file path, parsing its text
 * in the format DictionaryReader reads.
 */
using Cydevex.IO;
using Cydevex.Voices.Dictionary;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cydevex.JukeDoX.Voices.Mute
{
    /// <summary>
    /// ミュート辞書のファイルを読みます。ファイルがなければ空です。
    /// </summary>
    public class MuteDictionaryReader : IDictionaryReader
    {
        private readonly string path;

        public MuteDictionaryReader(string path)
        {
            this.path = path;
        }

        public IEnumerable<VoiceDictionaryEntry> GetEntries()
        {
            if (!File.Exists(path)) return Enumerable.Empty<VoiceDictionaryEntry>();
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (var r = new DictionaryReader(fs.ReadAsText().ToTextReader()))
            {
                // ToList reads every entry before the usings dispose the reader and the stream, so
                // callers never enumerate a source that is already closed.
                return r.GetEntries().ToList();
            }
        }
    }
}
