/*
 * Holds the output codec, the bit rate for each codec, which encoders may be created, and the PCM
 * format, and reports changes through INotifyPropertyChanged. Only Codec and the three bit rates
 * go through SetField, so only they raise PropertyChanged, and only when the new value differs.
 * The enable flags and the format numbers change without notification. Reset goes through the
 * properties, so bound views are notified, but it leaves SamplingRate, ChannelCount and BitDepth
 * as they are.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Cydevex.Audio
{
    /// <summary>
    /// エンコード形式、サンプリングレートなどを保持するクラスです。
    /// </summary>
    [Serializable]
    public class EncodeSetting : IEncodeSetting, INotifyPropertyChanged
    {
        public int SamplingRate { get; set; } = 44100;

        public int ChannelCount { get; set; } = 2;

        public int BitDepth { get; set; } = 16;

        public EncodeSetting()
        {
            // The defaults are written to the backing fields directly, so construction raises no
            // PropertyChanged events.
            AACEncodingEnabled = false;
            MP3EncodingEnabled = true;
            WaveEncodingEnabled = true;
            WMAEncodingEnabled = true;
            _Codec = Codec.WAV;
            _MP3BitRate = BitRate.BR128;
            _WMABitRate = BitRate.BR128;
            _AACBitRate = BitRate.BR128;
        }

        public bool AACEncodingEnabled { get; set; }

        public bool MP3EncodingEnabled { get; set; }

        public bool WaveEncodingEnabled { get; set; }

        public bool WMAEncodingEnabled { get; set; }

        private Codec _Codec;

        public Codec Codec { get { return _Codec; } set { SetField(ref _Codec, value); } }

        private BitRate _MP3BitRate;

        public BitRate MP3BitRate { get { return _MP3BitRate; } set { SetField(ref _MP3BitRate, value);} }

        private BitRate _WMABitRate;

        public BitRate WMABitRate { get { return _WMABitRate; } set { SetField(ref _WMABitRate, value); } }

        private BitRate _AACBitRate;

        public BitRate AACBitRate { get { return _AACBitRate; } set { SetField(ref _AACBitRate, value); } }

        public void Reset()
        {
            AACEncodingEnabled = false;
            MP3EncodingEnabled = true;
            WaveEncodingEnabled = true;
            WMAEncodingEnabled = true;
            this.Codec = Codec.WAV;
            this.MP3BitRate = BitRate.BR128;
            this.WMABitRate = BitRate.BR128;
            this.AACBitRate = BitRate.BR128;
        }


        /// <summary>
        /// The handler list is left out of serialization, so subscribers are not serialized
        /// together with the settings.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetField<T>(
            ref T field, T value,
            [CallerMemberName] string name = "")
        {
            // Returns false and raises nothing when the value is unchanged. The compiler fills in
            // name with the calling property's name.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged(
            [CallerMemberName] string name = "")
        {
            // Copying to a local before the null check means a handler removed on another thread
            // between the check and the call cannot cause a null reference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(
                    this,
                    new PropertyChangedEventArgs(name));
            }
        }
    }
}
