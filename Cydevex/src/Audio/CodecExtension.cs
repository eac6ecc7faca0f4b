/*
 * Gives each of the four Codec members (WAV, MP3, WMA and AAC) a save-dialog filter, a short name
 * and a file extension. AAC is written to .m4a files.
 */
using System;

namespace Cydevex.Audio
{
    /// <summary>
    /// 音声のエンコード形式を表す列挙型の拡張メソッドを提供します。
    /// </summary>
    public static class CodecExtension
    {
        /// <summary>
        /// DialogBox用のフィルタ値を返します。
        /// </summary>
        public static string GetFilter(this Codec c)
        {
            switch (c)
            {
                case Codec.WAV:
                    // The part before the bar is the label the dialog shows, and the part after it
                    // is the file pattern it matches.
                    return "WAVE ファイル(*.wav)|*.wav";

                case Codec.MP3:
                    return "MP3 ファイル(*.mp3)|*.mp3";

                case Codec.WMA:
                    return "Windows Media Audio ファイル(*.wma)|*.wma";

                case Codec.AAC:
                    return "AAC ファイル(*.m4a)|*.m4a";

                default:
                    // In GetFilter and GetName, a value outside the four members throws
                    // InvalidOperationException.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// コーデック名を返します。
        /// </summary>
        public static string GetName(this Codec c)
        {
            switch (c)
            {
                case Codec.WAV:
                    return "WAV";

                case Codec.MP3:
                    return "MP3";

                case Codec.WMA:
                    return "WMA";

                case Codec.AAC:
                    return "AAC";

                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// コーデックに対応する拡張子を返します。
        /// </summary>
        public static string GetExtension(this Codec c)
        {
            switch (c)
            {
                case Codec.WAV:
                    return ".wav";

                case Codec.MP3:
                    return ".mp3";

                case Codec.WMA:
                    return ".wma";

                case Codec.AAC:
                    return ".m4a";

                default:
                    // GetExtension is the one method that does not throw: an unknown value yields
                    // an empty extension, so a caller that appends it keeps a name with no
                    // extension.
                    return "";
            }
        }
    }
}
