using System;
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

        int IndexOf(string word);

        VoiceDictionaryEntry Get(string word);

        bool Contains(string word);

        Guid VoiceEngine { get; }

        string DisplayName { get; }

        IDictionaryEntryValidator Validator { get; }

        VoiceLanguage Language { get; }

        void Save();

        void Restore();

        bool IsDirty();
    }
}
