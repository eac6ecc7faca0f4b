namespace Cydevex.Voices
{
    /// <summary>
    /// 合成した音声データです。
    /// </summary>
    public class SynthesizedData
    {
        /// <summary>
        /// 合成元の文字列です。
        /// </summary>
        public string OriginalString { get; set; }

        /// <summary>
        /// 22.05kHz、16ビット、モノラルの PCM データ（ヘッダーなし）です。
        /// </summary>
        public byte[] WaveBuffer { get; set; }
    }
}
