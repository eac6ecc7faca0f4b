namespace Cydevex.Voices.SAPI.UserDictionary
{
    using Cydevex.Voices.Dictionary;

    /// <summary>
    /// Accepts a dictionary entry only when its Word has a non-whitespace character; a null, empty
    /// or whitespace-only word is rejected, and the Reading is not checked.
    /// </summary>
    internal class SAPIDictinoaryEntryValidator : IDictionaryEntryValidator
    {
        public bool IsValid(VoiceDictionaryEntry e)
        {
            if (string.IsNullOrWhiteSpace(e.Word)) return false;
            return true;
        }
    }
}
