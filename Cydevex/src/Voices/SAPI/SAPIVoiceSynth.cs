/*
 * Produces audio bytes from text with a single System.Speech synthesizer that lives as long as
 * this object. Each Synth call directs output to a new memory stream in 22050 Hz, 16-bit mono
 * format and sets rate and volume from the given setting. It then speaks the prompt from
 * SAPISSMLBuilder and returns the bytes together with the original text. The voice list given at
 * construction controls whether synthesis is attempted and which languages count as supported.
 * Dispose releases the synthesizer.
 */
namespace Cydevex.Voices.SAPI
{
    using Cydevex.Voices.SAPI.UserDictionary;
    using Cydevex.JukeDoX.Voices.Mute;
    using Cydevex.Voices.MS;
    using Cydevex.Voices.Setting;
    using System;
    using System.IO;
    using System.Linq;
    using System.Speech.AudioFormat;
    using System.Speech.Synthesis;

    internal class SAPIVoiceSynth : IMSVoiceSynth, IDisposable
    {
        private readonly IMSVoiceSetting setting;

        private readonly SpeechSynthesizer speech;

        private readonly SAPISSMLBuilder builder;

        private bool disposedValue = false;

        private object thislock = new object();

        /// <summary>
        /// Fixed for every call, which is why playback elsewhere uses 22050 Hz and 16 bits.
        /// </summary>
        private readonly static SpeechAudioFormatInfo audioInfo
            = new SpeechAudioFormatInfo(22050, AudioBitsPerSample.Sixteen, AudioChannel.Mono);

        public SAPIVoiceSynth(IMSVoiceSetting vs, IMSVoice[] voices, SAPIDictionaryCollection dic, MuteDictionary mute)
        {
            this.setting = vs;
            this.speech = new SpeechSynthesizer();
            this.Voices = voices;
            this.builder = new SAPISSMLBuilder(voices, dic, mute);
        }

        public IMSVoice[] Voices { get; private set; }

        public SynthesizedData Synth(string taggedText, IMSVoice v, IMSVoiceSetting setting)
        {
            // If there are no voices, an empty buffer is returned instead of calling the
            // synthesizer.
            if (IsInitfailed)
                return new SynthesizedData { OriginalString = taggedText, WaveBuffer = new byte[0] };

            using (MemoryStream s = new MemoryStream())
            {
                // Output, rate and volume are reset on every call, so any value set earlier
                // through SetRate or SetVolume is replaced by the passed setting.
                speech.SetOutputToAudioStream(s, audioInfo);
                SetRate(setting.SAPISpeed);
                SetVolume(setting.SAPIVolume);
                var pb = builder.GetPrompt(taggedText, v, setting);
                // Speak is synchronous, so all audio is in the stream before it is copied out.
                speech.Speak(pb);
                s.Seek(0, SeekOrigin.Begin);
                return new SynthesizedData { OriginalString = taggedText, WaveBuffer = s.ToArray() };
            }
        }

        public void SetRate(int speed)
        {
            // Changes the shared synthesizer until the next Synth call sets the rate again.
            speech.Rate = FixSpeed(speed);
        }

        public void SetVolume(int volume)
        {
            speech.Volume = FixVolume(volume);
        }

        /// <summary>
        /// Shifts a 0-to-20 setting to the synthesizer's -10-to-10 rate; for example, 10 becomes 0,
        /// and -3 becomes -13, which is clamped to -10.
        /// </summary>
        private int FixSpeed(int speed)
        {
            speed -= 10;
            if (speed < -10) return -10;
            if (speed > 10) return 10;
            return speed;
        }

        private int FixVolume(int volume)
        {
            // Keeps volume within 0 to 100; for example, -5 becomes 0.
            if (volume < 0) return 0;
            if (volume > 100) return 100;
            return volume;
        }

        public bool Supports(VoiceLanguage c)
        {
            // Supported when any held voice has an equal Language.
            return this.Voices.Any(v => v.Language.Equals(c));
        }

        public bool IsInitfailed
        {
            get { return !Voices.Any(); }
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag ensures the synthesizer is disposed only once, however often Dispose is
            // called.
            if (!disposedValue)
            {
                if (disposing)
                {
                   speech.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
    }
}
