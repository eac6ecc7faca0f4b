namespace Cydevex.Voices.SAPI.UserDictionary
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Keeps at most one SAPI dictionary per language, keyed by the dictionary's Language, which
    /// the SSML builders use for lookup. Adding a second dictionary with the same language throws
    /// ArgumentException.
    /// </summary>
    public class SAPIDictionaryCollection : KeyedCollection<VoiceLanguage, SAPIDictionary>
    {
        protected override VoiceLanguage GetKeyForItem(SAPIDictionary item)
        {
            return item.Language;
        }

    }
}
