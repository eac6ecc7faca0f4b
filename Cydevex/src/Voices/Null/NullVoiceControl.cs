using System;

namespace Cydevex.Voices.Null
{
    /// <summary>
    /// 無音のSynthesizedData（発音データ）を返すクラスです。
    /// </summary>
    public class NullVoiceControl
    {
        readonly NAudio.Wave.WaveFormat wf;

        /// <summary>
        /// 22.05kHz 16bit モノラル の NullVoiceControl クラスを初期化します。
        /// </summary>
        public NullVoiceControl()
        {
            // Same 22050 Hz 16-bit mono format that VoiceEncoder assumes for raw buffers.
            wf = new NAudio.Wave.WaveFormat(22050, 16, 1);
        }

        /// <summary>
        /// 指定したNAudio.Wave.WaveFormatを使用して、NullVoiceControl クラスを初期化します。
        /// </summary>
        /// <param name="wf"></param>
        public NullVoiceControl(NAudio.Wave.WaveFormat wf)
        {
            this.wf = wf;
        }

        /// <summary>
        /// 指定したTimeSpanの長さの無音データを、SynthesizedDataとして返します。
        /// </summary>
        /// <param name="length"></param>
        /// <returns></returns>
        public SynthesizedData GetNullData(TimeSpan length)
        {
            // Truncated to whole milliseconds. At the default format, 1.5 s gives about 66150
            // bytes, all zero, which is silence for 16-bit PCM.
            int tms = (int)length.TotalMilliseconds;
            byte[] wav = new byte[wf.ConvertLatencyToByteSize(tms)];
            return new SynthesizedData
            {
                OriginalString = "",
                WaveBuffer = wav
            };
        }
    }
}
