/*
 * Saves audio as MP3 through Media Foundation after converting it to the PCM format given at
 * construction.
 */
using NAudio.MediaFoundation;
using NAudio.Wave;

namespace Cydevex.Audio.Encoding
{
    /// <summary>
    /// MP3 ファイルに保存します（Media Foundation のエンコーダー）。
    /// </summary>
    public class MP3Encoder : IEncoder
    {
        private readonly WaveFormat wf;

        public MP3Encoder(WaveFormat wf)
        {
            this.wf = wf;
            // Probed once here. The list is empty if Media Foundation or the MP3 codec cannot be
            // used.
            this.SupportedBitRates = WaveConversion.GetBitRates(AudioSubtypes.MFAudioFormat_MP3, wf);
        }

        public string Extension => Codec.MP3.GetExtension();

        public BitRate[] SupportedBitRates { get; }

        public void Save(IWaveProvider input, string path, IEncodeSetting setting)
        {
            // Uses the MP3 bit rate from the settings, whatever Codec is set to.
            MediaFoundationEncoder.EncodeToMp3(WaveConversion.Convert(input, wf), path, setting.MP3BitRate.GetValue());
        }
    }
}
