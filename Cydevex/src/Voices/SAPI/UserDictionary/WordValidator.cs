namespace Cydevex.Voices.SAPI.UserDictionary
{
    public class WordValidator
    {
        private string arg;

        public WordValidator(string arg)
        {
            this.arg = arg;
        }

        /// <summary>
        /// Returns an error message, or null when valid. Both null and empty words are rejected.
        /// </summary>
        public string Validate()
        {
            if (string.IsNullOrEmpty(arg))
            {
                return "単語を空にすることはできません。";
            }

            return null;
        }
    }
}
