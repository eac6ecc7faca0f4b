/*
 * Turns text into audio bytes with one long-lived Microsoft.Speech synthesizer. For each Synth
 * call it points the synthesizer at a fresh memory stream in 22050 Hz, 16-bit mono format. It then
 * applies the rate and volume from the passed setting, builds the prompt through MSSPSSMLBuilder,
 * speaks it and returns the captured bytes. The voice list passed in decides whether synthesis
 * runs at all and which languages are reported as supported. Dispose releases the synthesizer.
 */
using System;
using System.Linq;
using Microsoft.Speech.Synthesis;
using Cydevex.Voices.Setting;
using Cydevex.Voices.MS;
using Microsoft.Speech.AudioFormat;
using System.IO;
using Cydevex.Voices.SAPI.UserDictionary;
using Cydevex.JukeDoX.Voices.Mute;

namespace Cydevex.Voices.MSSP
{
    internal class MSSPVoiceSynth : IMSVoiceSynth, IDisposable
    {
        private readonly IMSVoiceSetting setting;

        private readonly SpeechSynthesizer speech;

        private readonly MSSPSSMLBuilder builder;

        private bool disposedValue = false;

        private object thislock = new object();

        /// <summary>
        /// The same format is used for every call, so callers can play the buffer at 22050 Hz and
        /// 16 bits.
        /// </summary>
        private readonly static SpeechAudioFormatInfo audioInfo
            = new SpeechAudioFormatInfo(22050, AudioBitsPerSample.Sixteen, AudioChannel.Mono);

        public MSSPVoiceSynth(IMSVoiceSetting vs, IMSVoice[] voices, SAPIDictionaryCollection dic, MuteDictionary mute)
        {
            this.setting = vs;
            this.speech = new SpeechSynthesizer();
            this.Voices = voices;
            this.builder = new MSSPSSMLBuilder(voices, dic, mute);
        }

        public IMSVoice[] Voices { get; private set; }

        public SynthesizedData Synth(string taggedText, IMSVoice v, IMSVoiceSetting setting)
        {
            // With no voices, the result is an empty buffer that still carries the original text.
            if (IsInitfailed)
                return new SynthesizedData { OriginalString = taggedText, WaveBuffer = new byte[0] };

            using (MemoryStream s = new MemoryStream())
            {
                // The output target, rate and volume are all set again on each call, so nothing
                // from an earlier call carries over on the shared synthesizer.
                speech.SetOutputToAudioStream(s, audioInfo);
                SetRate(setting.SAPISpeed);
                SetVolume(setting.SAPIVolume);
                var pb = builder.GetPrompt(taggedText, v, setting);
                // Speak blocks until synthesis ends, so the stream is complete when its bytes are
                // copied.
                speech.Speak(pb);
                s.Seek(0, SeekOrigin.Begin);
                return new SynthesizedData { OriginalString = taggedText, WaveBuffer = s.ToArray() };
            }
        }

        private void SetRate(int speed)
        {
            speech.Rate = FixSpeed(speed);
        }

        private void SetVolume(int volume)
        {
            speech.Volume = FixVolume(volume);
        }

        /// <summary>
        /// Maps a setting of 0 to 20 onto the synthesizer rate of -10 to 10. For example, 15
        /// becomes 5, 0 becomes -10, and 25 becomes 15, which is clamped to 10.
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
            // Volume is clamped to the synthesizer's range of 0 to 100; for example, 120 becomes
            // 100.
            if (volume < 0) return 0;
            if (volume > 100) return 100;
            return volume;
        }

        public bool Supports(VoiceLanguage c)
        {
            // True when at least one voice's Language equals the requested one.
            return this.Voices.Any(v => v.Language.Equals(c));
        }

        public bool IsInitfailed
        {
            get { return !Voices.Any(); }
        }

        protected virtual void Dispose(bool disposing)
        {
            // disposedValue makes repeated Dispose calls release the synthesizer only once.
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
