using Cydevex.Audio;
using NAudio.Wave;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class VoiceEncoderTests
    {
        [Fact]
        public void SavesWaveInTheSettingsFormatAndMergesPieces()
        {
            var folder = TempAppFolders.NewFolder();
            var enc = new VoiceEncoder(new EncodeSetting { SamplingRate = 44100, ChannelCount = 2, BitDepth = 16 });
            // without Media Foundation only WAV is offered
            Assert.Equal(new[] { Codec.WAV }, enc.SupportedEndcoders().ToArray());
            // one second of a 440 Hz tone, as a synthesizer gives it: 22050 Hz, 16-bit, mono
            var pcm = new byte[44100];
            for (var i = 0; i < 22050; i++)
                BitConverter.GetBytes((short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 22050))).CopyTo(pcm, i * 2);

            // a codec that is not offered (AAC is off by default) is refused before anything is written
            Assert.Throws<InvalidOperationException>(() => new VoiceEncoder(new EncodeSetting { Codec = Codec.AAC }).Save(pcm, Path.Combine(folder, "aac")));

            enc.Save(pcm, Path.Combine(folder, "one.txt"));
            var a = enc.SaveWave(pcm, Path.Combine(folder, "a"));
            var b = enc.SaveWave(pcm, Path.Combine(folder, "b"));
            enc.MergeAndSave(new[] { a, b }, Path.Combine(folder, "ab"));
            // pieces shorter than 1024 samples in all are padded with silence in their own format
            enc.MergeAndSave(new[] { enc.SaveWave(new byte[200], Path.Combine(folder, "c")) }, Path.Combine(folder, "short"));

            foreach (var (name, seconds) in new[] { ("one.wav", 1.0), ("a.wav", 1.0), ("ab.wav", 2.0) })
            {
                using (var r = new WaveFileReader(Path.Combine(folder, name)))
                {
                    Assert.Equal(new WaveFormat(44100, 16, 2), r.WaveFormat);
                    Assert.Equal(seconds, r.TotalTime.TotalSeconds, 1);
                }
            }
        }
    }
}
