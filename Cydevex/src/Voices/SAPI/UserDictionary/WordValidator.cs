/*
 * Checks a dictionary word and returns an error message, or null when it is acceptable. Null and
 * empty words are rejected; whitespace-only words pass here.
 */
namespace Cydevex.Voices.SAPI.UserDictionary
{
    public class WordValidator
    {
        private string word;

        public WordValidator(string word)
        {
            this.word = word;
        }

        public string Validate()
        {
            if (string.IsNullOrEmpty(word))
            {
                return "単語を空にすることはできません。";
            }

            return null;
        }
    }
}
