/*
 * Saves two spoken clips into a DAISY package with a real VoiceControl and writes the package. It
 * then checks each clip's npt times against its WAV file's length, and the ncc.html title and
 * total time against the clips.
 */
using Cydevex.Audio;
using Cydevex.JukeDoX.EBookOut.DAISY;
using Cydevex.JukeDoX.Voices;
using NAudio.Wave;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class DaisyExportTests
    {
        /// <summary>
        /// Drops the "npt=" prefix and the trailing s, then parses invariantly: "npt=1.500s" gives
        /// 1.5.
        /// </summary>
        static double Seconds(string npt) => double.Parse(npt.Substring(4).TrimEnd('s'), CultureInfo.InvariantCulture);

        [Fact]
        public void SaveAudioThenSaveWritesClipsAndNccMetadata()
        {
            var dir = TempAppFolders.NewFolder();
            var voice = new VoiceControl(new VoiceControlInitInfo(new TempAppFolders()), new VoiceSetting());
            var pack = new DaisyPackage(dir, new DaisyInfo { Title = "試験の本", Identifier = "jdx-1" }, voice, new VoiceEncoder(new EncodeSetting()));

            var clips = new[] { pack.SaveAudio("こんにちは。", ""), pack.SaveAudio("さようなら。", "こんにちは。") };
            pack.Save();

            Assert.NotEqual(clips[0].RelPath, clips[1].RelPath);
            foreach (var clip in clips)
            {
                Assert.Equal("npt=0.000s", clip.NptStart);
                using (var wav = new WaveFileReader(Path.Combine(dir, clip.RelPath)))
                {
                    // The end must be at least 0.1 s, so some speech was written, and at most the
                    // WAV length plus a millisecond to allow for three-decimal rounding.
                    Assert.InRange(Seconds(clip.NptEnd), 0.1, wav.TotalTime.TotalSeconds + 0.001);
                }
            }

            XDocument ncc;
            using (var r = XmlReader.Create(Path.Combine(dir, "ncc.html"), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore }))
            {
                ncc = XDocument.Load(r);
            }
            string Meta(string name) => ncc.Descendants().Single(e => e.Name.LocalName == "meta" && (string)e.Attribute("name") == name).Attribute("content").Value;
            Assert.Equal("試験の本", Meta("dc:title"));
            var total = clips.Sum(c => Seconds(c.NptEnd));
            // Allows ncc:totalTime to be up to a second under the sum of the clip ends, but never
            // over it.
            Assert.InRange(TimeSpan.Parse(Meta("ncc:totalTime"), CultureInfo.InvariantCulture).TotalSeconds, total - 1, total);
        }
    }
}
