/*
 * Saves audio as Windows Media Audio through Media Foundation after converting it to the PCM
 * format given at construction.
 */
using NAudio.MediaFoundation;
using NAudio.Wave;

namespace Cydevex.Audio.Encoding
{
    /// <summary>
    /// Windows Media Audio ファイルに保存します（Media Foundation のエンコーダー）。
    /// </summary>
    public class WMAEncoder : IEncoder
    {
        private readonly WaveFormat wf;

        public WMAEncoder(WaveFormat wf)
        {
            this.wf = wf;
            // Probed once with the WMAudioV8 subtype. The list is empty if Media Foundation or
            // that codec cannot be used.
            this.SupportedBitRates = WaveConversion.GetBitRates(AudioSubtypes.MFAudioFormat_WMAudioV8, wf);
        }

        public string Extension => Codec.WMA.GetExtension();

        public BitRate[] SupportedBitRates { get; }

        public void Save(IWaveProvider input, string path, IEncodeSetting setting)
        {
            // Uses the WMA bit rate from the settings, whatever Codec is set to.
            MediaFoundationEncoder.EncodeToWma(WaveConversion.Convert(input, wf), path, setting.WMABitRate.GetValue());
        }
    }
}
