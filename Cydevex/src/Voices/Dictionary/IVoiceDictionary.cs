/*
 * A pronunciation dictionary for one language. It can be enumerated as entries, and entries are
 * registered, removed, looked up and tested by word.
 */
using System.Collections.Generic;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書：語句とその読みの一覧です。VoiceDictionaryBase が実装します。
    /// </summary>
    public interface IVoiceDictionary : IEnumerable<VoiceDictionaryEntry>
    {
        VoiceDictionaryEntry Register(VoiceDictionaryEntry newEntry);

        void UnRegister(string sWord);

        VoiceDictionaryEntry Get(string word);

        bool Contains(string word);

        VoiceLanguage Language { get; }
    }
}
