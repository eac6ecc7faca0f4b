/*
 * Read-only encoding options: the output PCM format, a separate enabled flag for each format, the
 * chosen format, and one bit rate for each compressed format.
 */
namespace Cydevex.Audio
{
    /// <summary>
    /// エンコードの設定：出力の形式、使う形式とそのビットレートです。EncodeSetting が実装します。
    /// </summary>
    public interface IEncodeSetting
    {
        int SamplingRate { get; }

        int ChannelCount { get; }

        int BitDepth { get; }

        bool AACEncodingEnabled { get; }

        bool MP3EncodingEnabled { get; }

        bool WaveEncodingEnabled { get; }

        bool WMAEncodingEnabled { get; }

        Codec Codec { get; }

        BitRate MP3BitRate { get; }

        BitRate WMABitRate { get; }

        BitRate AACBitRate { get; }
    }
}
