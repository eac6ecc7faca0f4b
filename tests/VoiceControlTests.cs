/*
 * Tests the speech control built over SAPI and Speech Platform voices. It covers listing voices,
 * looking up a voice's language by its id, the per-language dictionaries, and how the synthesized
 * audio changes with the chosen voice, speed, muted words and dictionary readings. Each test
 * builds its own control over a fresh dictionary folder and a test player, so dictionary files
 * from one test never reach another.
 */
using Cydevex.JukeDoX.Voices.Mute;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.MS;
using Cydevex.Voices.SAPI;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class VoiceControlTests
    {
        [Fact]
        public void ListsEspeakVoicesAndSynthesizesWithEachEngine()
        {
            var setting = new VoiceTestSetting();
            // No mute dictionary is passed here; the second test supplies one to check muting.
            var vc = new MSVoiceControl(new VoiceTestInit(), setting, null, new TestPlayer());
            // Single fails the test unless exactly one Japanese voice exists for each engine type:
            // SAPI, and the Speech Platform, which the test init enables.
            var ja = vc.Voices.Single(v => v.EngineType == MSVoiceType.SAPI && v.Language == SAPIVoiceLanguages.日本語);
            var jaPlatform = vc.Voices.Single(v => v.EngineType == MSVoiceType.MSSP && v.Language == SAPIVoiceLanguages.日本語);
            Assert.Contains(vc.Voices, v => v.Language == SAPIVoiceLanguages.英語);
            Assert.Same(SAPIVoiceLanguages.日本語, vc.GetLanguage(ja.IDName));
            Assert.Null(vc.GetLanguage("no such voice"));
            Assert.True(vc.Dictionaries.Contains(SAPIVoiceLanguages.日本語));

            // Synth takes the voice from the setting's SAPIName, so the test changes the setting
            // between calls and keeps the same control.
            setting.SAPIName = ja.IDName;
            var pcm = vc.Synth("こんにちは", setting).WaveBuffer;
            // raw 16-bit samples at 22050 Hz: no RIFF header, and about a second of speech
            Assert.NotEqual("RIFF", System.Text.Encoding.ASCII.GetString(pcm, 0, 4));
            // Bytes divided by 44100 gives seconds, because 22050 samples of 2 bytes each make
            // 44100 bytes a second; a 44100-byte result is 1.0 s.
            Assert.InRange(pcm.Length / 44100.0, 0.3, 3.0);
            // the dictionary editor's test play speaks with the voice of the language
            Assert.Equal(pcm, vc.Synth("こんにちは", SAPIVoiceLanguages.日本語).WaveBuffer);
            // Speed 20 against the default 10 must bring the speech under two thirds of its
            // length; with a 44100-byte first result the limit is 29400 bytes.
            setting.SAPISpeed = 20;
            Assert.True(vc.Synth("こんにちは", setting).WaveBuffer.Length < pcm.Length * 2 / 3);

            setting.SAPIName = jaPlatform.IDName;
            Assert.NotEmpty(vc.Synth("こんにちは", setting).WaveBuffer);
        }

        [Fact]
        public void MutedWordsAndDictionaryReadingsChangeWhatIsSpoken()
        {
            var init = new VoiceTestInit();
            var mutePath = Path.Combine(init.DictFolder, "words.mute");
            var mute = new MuteDictionary(new MuteDictionaryReader(mutePath), new MuteDictionaryWriter(mutePath));
            mute.Register(new VoiceDictionaryEntry { Word = "えーと", Reading = "" });
            var setting = new VoiceTestSetting();
            var vc = new MSVoiceControl(init, setting, mute, new TestPlayer());
            setting.SAPIName = vc.Voices.First(v => v.Language == SAPIVoiceLanguages.日本語).IDName;
            vc.Dictionaries[SAPIVoiceLanguages.日本語].Register(new VoiceDictionaryEntry { Word = "ABC", Reading = "はし" });

            Assert.Equal(vc.Synth("はし", setting).WaveBuffer, vc.Synth("えーとはし", setting).WaveBuffer);
            Assert.Equal(vc.Synth("はし", setting).WaveBuffer, vc.Synth("ABC", setting).WaveBuffer);
        }
    }
}
