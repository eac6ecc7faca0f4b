using NAudio.Wave;

namespace Cydevex.Audio.Encoding
{
    /// <summary>
    /// 音声を 1 つの形式でファイルに保存します。
    /// </summary>
    public interface IEncoder
    {
        /// <summary>
        /// With its dot, such as ".mp3".
        /// </summary>
        string Extension { get; }

        /// <summary>
        /// Empty when the codec cannot be had; VoiceEncoder then drops the encoder.
        /// </summary>
        BitRate[] SupportedBitRates { get; }

        void Save(IWaveProvider input, string path, IEncodeSetting setting);
    }
}
