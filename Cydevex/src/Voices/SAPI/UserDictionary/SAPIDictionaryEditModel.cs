/*
 * Backs the screen for adding or editing one dictionary entry. Init must be called first, because
 * it supplies the voice control and dictionary that every later method uses. Word, Reading,
 * Language and IsNewMode raise PropertyChanged only when their value changes. The save helpers
 * build an entry from the current Word and Reading, and they decide between a new entry and an
 * overwrite by whether the dictionary already contains the word.
 */
namespace Cydevex.Voices.SAPI.UserDictionary
{
    using Cydevex.Voices.Dictionary;
    using Cydevex.Voices.MS;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    public class SAPIDictionaryEditModel : INotifyPropertyChanged
    {
        private bool _IsNewMode;
        private string _Word;
        private string _Reading;
        private VoiceLanguage _Language;
        private readonly DictionaryEntryEqualityComparer comparer = new DictionaryEntryEqualityComparer();

        public SAPIDictionaryEditModel()
        {
        }

        /// <summary>
        /// Null word or reading becomes an empty string, and the language is always taken from the
        /// dictionary, not passed in.
        /// </summary>
        public void Init(MSVoiceControl vc, IVoiceDictionary d, string word, string reading)
        {
            this.vc = vc;
            this.dic = d;
            this.Word = word ?? "";
            this.Reading = reading ?? "";
            this.Language = d.Language;
        }

        private MSVoiceControl vc { get; set; }

        private IVoiceDictionary dic { get; set; }

        public bool IsNewMode
        {
            get { return _IsNewMode; }
            set { SetField(ref _IsNewMode, value, nameof(IsNewMode)); }
        }

        public string Word
        {
            get { return _Word; }
            set { SetField(ref _Word, value, nameof(Word)); }
        }

        public string Reading
        {
            get { return _Reading; }
            set { SetField(ref _Reading, value, nameof(Reading)); }
        }

        public VoiceLanguage Language
        {
            get { return _Language; }
            set { SetField(ref _Language, value, nameof(Language)); }
        }

        public bool IsSaved { get; private set; }

        private VoiceDictionaryEntry CreateEntry()
        {
            // Kind and Option are always 0, so an entry saved here keeps no other values it
            // previously had for them.
            return new VoiceDictionaryEntry
            {
                Word = this.Word,
                Reading = this.Reading,
                Kind = 0,
                Option = 0
            };
        }

        /// <summary>
        /// Returns an error message, or null when the word is acceptable.
        /// </summary>
        public string ValidateWord(string word)
        {
            var v = new WordValidator(word);
            return v.Validate();
        }

        public string ValidateReading(string reading)
        {
            var v = new ReadingValidator(reading);
            return v.Validate();
        }

        public async Task TestPlay()
        {
            // The reading, not the word, is synthesized, so the user hears how the stored
            // pronunciation sounds. The play rate and bit depth match the 22050 Hz, 16-bit output
            // of the synthesizers.
            var data = vc.Synth(Reading, this.Language);
            await vc.TestPlayer.Play(data.WaveBuffer, 22050, 16);
        }

        public bool IsNeedSave()
        {
            // A word not yet in the dictionary always needs saving.
            if (!dic.Contains(this.Word))
                return true;

            var stored = dic.Get(this.Word);
            var edited = CreateEntry();

            // An existing word needs saving only when the stored entry differs from one built from
            // the current fields.
            return !comparer.Equals(stored, edited);
        }

        public bool IsOverwriting()
        {
            return dic.Contains(this.Word);
        }

        public void Save()
        {
            var newVal = CreateEntry();
            // Adds the entry without removing an existing one; Overwrite is used when the word
            // already exists.
            dic.Register(newVal);
        }

        public void Overwrite()
        {
            var newVal = this.CreateEntry();
            // Entryに変更が検出できないので
            dic.UnRegister(newVal.Word);
            dic.Register(newVal);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            // When the value is unchanged, the field is left as it is and no event is raised.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
