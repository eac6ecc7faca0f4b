/*
 * Saves audio as AAC through Media Foundation after converting it to the PCM format given at
 * construction.
 */
using NAudio.MediaFoundation;
using NAudio.Wave;

namespace Cydevex.Audio.Encoding
{
    /// <summary>
    /// AAC（.m4a）ファイルに保存します（Media Foundation のエンコーダー）。
    /// </summary>
    public class AACEncoder : IEncoder
    {
        private readonly WaveFormat wf;

        public AACEncoder(WaveFormat wf)
        {
            this.wf = wf;
            // Probed once here. The list is empty if Media Foundation or the AAC codec cannot be
            // used.
            this.SupportedBitRates = WaveConversion.GetBitRates(AudioSubtypes.MFAudioFormat_AAC, wf);
        }

        public string Extension => Codec.AAC.GetExtension();

        public BitRate[] SupportedBitRates { get; }

        public void Save(IWaveProvider input, string path, IEncodeSetting setting)
        {
            // Uses the AAC bit rate from the settings, whatever Codec is set to.
            MediaFoundationEncoder.EncodeToAac(WaveConversion.Convert(input, wf), path, setting.AACBitRate.GetValue());
        }
    }
}
