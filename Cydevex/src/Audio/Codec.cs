/*
 * Lists the audio formats that output can be saved in.
 */
namespace Cydevex.Audio
{
    /// <summary>
    /// 音声のエンコード形式です。
    /// </summary>
    public enum Codec
    {
        WAV,
        MP3,
        WMA,
        AAC
    }
}
