namespace Cydevex.Voices.SAPI.UserDictionary
{
    public class ReadingValidator
    {
        private string arg;

        public ReadingValidator(string arg)
        {
            this.arg = arg;
        }

        /// <summary>
        /// Returns an error message, or null when valid. Only a null reading is rejected.
        /// </summary>
        public string Validate()
        {
            if (arg == null)
            {
                return "読みをNullにすることはできません。";
            }

            return null;
        }
    }
}
