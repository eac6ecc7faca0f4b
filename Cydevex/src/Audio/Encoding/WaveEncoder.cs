using NAudio.Wave;

namespace Cydevex.Audio.Encoding
{
    /// <summary>
    /// WAVE ファイルに保存します（NAudio の WaveFileWriter）。
    /// </summary>
    public class WaveEncoder : IEncoder
    {
        private readonly WaveFormat wf;

        public WaveEncoder(WaveFormat wf)
        {
            this.wf = wf;
        }

        public string Extension => Codec.WAV.GetExtension();

        /// <summary>
        /// PCM has no bit rate to choose.
        /// </summary>
        public BitRate[] SupportedBitRates { get; } = new BitRate[0];

        public void Save(IWaveProvider input, string path, IEncodeSetting setting)
        {
            WaveFileWriter.CreateWaveFile(path, WaveConversion.Convert(input, wf));
        }
    }
}
