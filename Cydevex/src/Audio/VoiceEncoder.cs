/*
 * Turns PCM audio into files in the codec chosen by an IEncodeSetting. The constructor fixes the
 * set of encoders once: InitEncoders creates an encoder for each enabled codec, so later changes
 * to the enable flags have no effect. SelectEngine, however, reads Setting.Codec anew on every
 * save. Save and SaveWave take raw bytes in the fixed wf format, while MergeAndSave takes WAV file
 * paths. Every save passes through GetOutPath, which creates the folder and swaps the extension,
 * before the chosen encoder writes the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.Audio.Encoding;
using System.IO;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Cydevex.Audio
{
    /// <summary>
    /// 音声データのエンコードを行うクラスを定義します。
    /// </summary>
    public class VoiceEncoder
    {
        private AACEncoder AAC;
        private MP3Encoder MP3;
        private WaveEncoder Wave;
        private WMAEncoder WMA;

        /// <summary>
        /// InitEncoders fills this with each created encoder's bit rates. The entry stays even when
        /// its encoder is dropped for having none, so an empty array here marks a codec that is not
        /// available.
        /// </summary>
        public IDictionary<Codec, BitRate[]> BitRates { get; } = new Dictionary<Codec, BitRate[]>();

        public VoiceEncoder(IEncodeSetting set)
        {
            this.Setting = set;
            // The encoders are created with this format, which is built from the settings. The raw
            // input of Save is read with wf instead.
            WaveFormat = new WaveFormat(set.SamplingRate, set.BitDepth, set.ChannelCount);
            InitEncoders(set);
        }

        public IEncodeSetting Setting { get; private set; }

        public WaveFormat WaveFormat { get; private set; }

        public bool IsWaveAvailable { get { return Wave != null; } }

        public bool IsAacAvailable { get { return AAC != null; } }

        public bool IsMP3Available { get { return MP3 != null; } }

        public bool IsWmaAvailable { get { return WMA != null; } }

        /// <summary>
        /// 22.05kHz，モノラル，16ビットのバイナリデータを，設定に従ってエンコードし，指定したパスに保存します．
        /// </summary>
        public void Save(byte[] wavedata, string path)
        {
            // Data shorter than 1024 samples is padded before the engine is chosen, so every file
            // Save writes is at least that long.
            wavedata = Expand(wavedata);
            IEncoder enc = SelectEngine();
            var outPath = GetOutPath(path, enc.Extension);
            // The bytes are read as 22050 Hz, 16-bit mono, whatever format the settings give.
            using(var wstream = new RawSourceWaveStream(wavedata, 0, wavedata.Length, wf))
            {
                wstream.Seek(0, SeekOrigin.Begin);
                enc.Save(wstream, outPath, Setting);
            }
        }

        private byte[] Expand(byte[] wavedata)
        {
            // 2 bytes per sample times 1024 gives 2048 bytes. Shorter buffers are zero-filled,
            // which means padded with silence, up to that size.
            var minSize = wf.BlockAlign * MinumumSampleSize;
            if (wavedata.Length < minSize)
            {
                Array.Resize(ref wavedata, minSize);
            }

            return wavedata;
        }

        public void MergeAndSave(IList<string> wavedata, string path)
        {
            if (wavedata.Any())
            {
                var enc = SelectEngine();
                var outPath = GetOutPath(path, enc.Extension);
                var fstreams = new List<WaveFileReader>(); // 作成したストリームを最後に全部Closeする
                try
                {
                    foreach (var i in wavedata) fstreams.Add(new WaveFileReader(i));
                    // ToArray runs the lazy GetStreams now, inside the try, so the sample total
                    // and the padding are worked out before encoding starts.
                    var streams = GetStreams(fstreams.ToArray()).ToArray();
                    // Each stream is turned into float samples, the streams are joined end to end,
                    // and the result is converted back to 16-bit PCM for the encoder.
                    var mo = new ConcatenatingSampleProvider(streams.Select(ws => ws.ToSampleProvider())).ToWaveProvider16();
                    enc.Save(mo, outPath, Setting);
                }
                finally
                {
                    // The readers opened so far are disposed even when a file cannot be read or
                    // the encoder throws.
                    foreach (var f in fstreams) f.Dispose();
                }
            }
            else
            {
                // An empty list still produces a file: 2048 bytes of silence in wf format.
                var wavzero = new byte[wf.BlockAlign * MinumumSampleSize];
                var enc = SelectEngine();
                var outPath = GetOutPath(path, enc.Extension);
                using (var wstream = new RawSourceWaveStream(wavzero, 0, wavzero.Length, wf))
                {
                    wstream.Seek(0, SeekOrigin.Begin);
                    enc.Save(wstream, outPath, Setting);
                }
            }
        }

        private IEnumerable<WaveStream> GetStreams(WaveFileReader[] waveReaders)
        {
            if (waveReaders.Any())
            {
                // The sum runs over all readers, so the padding below depends on the total length
                // of the files, not on the length of each one.
                var samples = waveReaders.Sum(wr => wr.SampleCount);

                foreach (var wr in waveReaders)
                {
                    yield return wr;
                }
                // Pads short totals with silence up to 1024 samples. For example, 1000 samples
                // need 24 more, written as 24 zero samples of the first reader's block size.
                if (samples < MinumumSampleSize) // 余りを付け足し
                {
                    var remainingSize = MinumumSampleSize - samples;
                    var wz = new byte[waveReaders[0].WaveFormat.BlockAlign * remainingSize];
                    yield return new RawSourceWaveStream(wz, 0, wz.Length, waveReaders[0].WaveFormat);
                }
            }
            else
            {
                // With no readers at all, the result is 1024 samples of silence in wf format.
                var wz = new byte[wf.BlockAlign * MinumumSampleSize];
                yield return new RawSourceWaveStream(wz, 0, wz.Length, wf);
            }
        }

        public string SaveWave(byte[] wavedata, string path)
        {
            // Always uses the WAV encoder, whatever Setting.Codec says, and writes the bytes
            // without the minimum-length padding that Save applies. The returned path carries the
            // encoder's extension.
            var enc = Wave;
            var ex = enc.Extension;
            var outPath = GetOutPath(path, ex);
            using(var wstream = new RawSourceWaveStream(wavedata, 0, wavedata.Length, wf))
            {
                enc.Save(wstream, outPath, Setting);
            }
            return outPath;
        }

        private static string GetOutPath(string path, string ex)
        {
            // CreateDirectory does nothing if the folder already exists. Example: path
            // "out/voice.txt" with ex ".mp3" creates "out" under the current directory and returns
            // its full path joined with "voice.mp3".
            var info = Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var file = Path.GetFileNameWithoutExtension(path) + ex;
            return Path.Combine(info.FullName, file);
        }

        public IEnumerable<Codec> SupportedEndcoders()
        {
            // Yields codecs in the fixed order WAV, MP3, WMA, AAC, listing only the encoders that
            // InitEncoders kept.
            if (Wave != null)
            {
                yield return Codec.WAV;
            }
            if (MP3 != null)
            {
                yield return Codec.MP3;
            }
            if (WMA != null)
            {
                yield return Codec.WMA;
            }
            if (AAC != null)
            {
                yield return Codec.AAC;
            }
        }

        private void InitEncoders(IEncodeSetting init)
        {
            if (init.WaveEncodingEnabled)
            {
                Wave = new WaveEncoder(WaveFormat);
                // The WAV encoder is kept even if it lists no bit rates. Only the other three are
                // dropped for an empty list.
                BitRates[Codec.WAV] = Wave.SupportedBitRates;
            }
            if (init.AACEncodingEnabled)
            {
                AAC = new AACEncoder(WaveFormat);
                BitRates[Codec.AAC] = AAC.SupportedBitRates;
                if (!AAC.SupportedBitRates.Any()) AAC = null;
            }
            if (init.WMAEncodingEnabled)
            {
                WMA = new WMAEncoder(WaveFormat);
                BitRates[Codec.WMA] = WMA.SupportedBitRates;
                if (!WMA.SupportedBitRates.Any()) WMA = null;
            }
            if (init.MP3EncodingEnabled)
            {
                MP3 = new MP3Encoder(WaveFormat);
                BitRates[Codec.MP3] = MP3.SupportedBitRates;
                if (!MP3.SupportedBitRates.Any()) MP3 = null;
            }
        }

        /// <summary>
        /// Throws when the chosen codec's encoder was disabled or dropped in InitEncoders.
        /// </summary>
        private IEncoder SelectEngine()
        {
            // Reads Setting.Codec at call time, so changing it between saves switches the encoder.
            // An enum value outside the four cases throws without a message.
            switch (Setting.Codec)
            {
                case Codec.WAV:
                    return Wave ?? throw NotAvailable();

                case Codec.MP3:
                    return MP3 ?? throw NotAvailable();

                case Codec.WMA:
                    return WMA ?? throw NotAvailable();

                case Codec.AAC:
                    return AAC ?? throw NotAvailable();

                default:
                    throw new InvalidOperationException();
            }
        }

        private InvalidOperationException NotAvailable()
        {
            return new InvalidOperationException($"{Setting.Codec} encoder is not available.");
        }

        /// <summary>
        /// A fixed 22050 Hz, 16-bit mono format with 2-byte blocks, used for raw byte input and for
        /// generated silence. It is separate from WaveFormat.
        /// </summary>
        private static readonly WaveFormat wf = new WaveFormat(22050, 16, 1);

        /// <summary>
        /// Counted in samples. The byte sizes above multiply it by the block size (bytes per sample).
        /// </summary>
        private static readonly int MinumumSampleSize = 1024;
    }
}
