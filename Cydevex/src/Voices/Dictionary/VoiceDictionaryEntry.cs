/*
 * One dictionary entry: a word, its reading and two integers, Kind and Option. Each property
 * raises PropertyChanged through SetField only when its value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Diagnostics.Contracts;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 音声合成エンジンに対する発音辞書の各エントリを格納するクラスです。
    /// </summary>
    [Serializable]
    public class VoiceDictionaryEntry : INotifyPropertyChanged
    {
        private string _Word;
        private string _Reading;
        private int _Kind;
        private int _Option;

        /// <summary>
        /// 変換元の語句を返す、または設定します。
        /// </summary>
        public string Word { get { return _Word; } set { SetField(ref _Word, value); } }
        /// <summary>
        /// Wordに対する発音の読みを返す、または設定します。
        /// </summary>
        public string Reading { get { return _Reading; } set { SetField(ref _Reading, value); } }
        /// <summary>
        /// Kind and Option are plain integers; DictionaryReader sets them to 0 when their text is
        /// missing or not a number.
        /// </summary>
        public int Kind { get { return _Kind; } set { SetField(ref _Kind, value); } }
        public int Option { get { return _Option; } set { SetField(ref _Option, value); } }

        public override string ToString()
        {
            return string.Format("単語:{0}, 読み:{1}", Word, Reading);
        }

        /// <summary>
        /// Handlers are left out when this [Serializable] entry is serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        
        protected virtual bool SetField<T>(
            ref T field, T value, 
            [CallerMemberName] string name = "")
        {
            // Setting a property to its current value returns false and raises nothing. The check
            // uses the type's default equality, which is ordinal for strings.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
