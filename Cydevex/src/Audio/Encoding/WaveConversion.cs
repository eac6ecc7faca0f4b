using System;
using System.Linq;
using NAudio.MediaFoundation;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Cydevex.Audio.Encoding
{
    /// <summary>
    /// エンコーダーが共有する処理：出力形式への変換と、Media Foundation のコーデックのビットレート。
    /// </summary>
    internal static class WaveConversion
    {
        /// <summary>
        /// Converts the input to the encoder's PCM format: channels, then the sampling rate with the
        /// managed resampler, then 24 bits or else 16 bits.
        /// </summary>
        public static IWaveProvider Convert(IWaveProvider input, WaveFormat wf)
        {
            var s = input.ToSampleProvider();
            if (s.WaveFormat.Channels == 1 && wf.Channels == 2) s = new MonoToStereoSampleProvider(s);
            else if (s.WaveFormat.Channels == 2 && wf.Channels == 1) s = new StereoToMonoSampleProvider(s);
            if (s.WaveFormat.SampleRate != wf.SampleRate) s = new WdlResamplingSampleProvider(s, wf.SampleRate);
            return wf.BitsPerSample == 24 ? (IWaveProvider)new SampleToWaveProvider24(s) : new SampleToWaveProvider16(s);
        }

        /// <summary>
        /// The bit rates that the codec offers for the format. Empty when Media Foundation or the
        /// codec is missing.
        /// </summary>
        public static BitRate[] GetBitRates(Guid audioSubtype, WaveFormat wf)
        {
            try
            {
                MediaFoundationApi.Startup();
                var rates = MediaFoundationEncoder.GetEncodeBitrates(audioSubtype, wf.SampleRate, wf.Channels);
                return ((BitRate[])Enum.GetValues(typeof(BitRate))).Where(b => rates.Contains(b.GetValue())).ToArray();
            }
            catch (Exception)
            {
                return new BitRate[0];
            }
        }
    }
}
