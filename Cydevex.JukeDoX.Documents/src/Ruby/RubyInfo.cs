/*
 * RubyInfo holds one ruby pair, a base word and its reading, and raises PropertyChanged whenever
 * either value is replaced by a different one. RubyInfoComparer treats two RubyInfo objects as
 * equal when both Reading and Word match under ordinal string equality. This lets it key a hash
 * set or a Distinct call so that repeated pairs collapse into one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Documents.Ruby
{
    public class RubyInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Field, _Word
        /// </summary>
        private string _Word;

        /// <summary>
        /// Field, _Reading
        /// </summary>
        private string _Reading;

        public string Word
        {
            get
            {
                return this._Word;
            }
            set
            {
                this.SetField(ref this._Word, value, "Word");
            }
        }

        public string Reading
        {
            get
            {
                return this._Reading;
            }
            set
            {
                this.SetField(ref this._Reading, value, "Reading");
            }
        }

        /// <summary>
        /// Occurs when PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one under the
        /// type's default equality. Otherwise it stores the value and then raises PropertyChanged
        /// with name, so handlers already see the new value.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public class RubyInfoComparer : System.Collections.Generic.EqualityComparer<RubyInfo>
    {
        /// <summary>
        /// x and y must be non-null. A null Reading or Word is equal only to another null.
        /// </summary>
        public override bool Equals(RubyInfo x, RubyInfo y)
        {
            var d = System.Collections.Generic.EqualityComparer<string>.Default;
            if (d.Equals(x.Reading, y.Reading) &&
                d.Equals(x.Word, y.Word))
            {
                return true;
            }
            return false;
        }

        public override int GetHashCode(RubyInfo obj)
        {
            // Reading and Word must both be non-null here. Multiplying the Reading hash by 17
            // before adding the Word hash makes swapped pairs likely to hash differently. An
            // overflow wraps, because the default context is unchecked.
            return obj.Reading.GetHashCode() * 17 + obj.Word.GetHashCode();
        }
    }
}
