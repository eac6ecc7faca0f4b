/*
 * Checks a dictionary reading and returns an error message, or null when it is acceptable. Only a
 * null reading is rejected; an empty string passes.
 */
namespace Cydevex.Voices.SAPI.UserDictionary
{
    public class ReadingValidator
    {
        private string reading;

        public ReadingValidator(string reading)
        {
            this.reading = reading;
        }

        public string Validate()
        {
            if (reading == null)
            {
                return "読みをNullにすることはできません。";
            }

            return null;
        }
    }
}
