/*
 * Tests the top-level voice control. Synthesis uses the voice set in its setting, and text with
 * two sentences gives each sentence's audio joined end to end. The supported languages include
 * Japanese and Simplified Chinese, and saving the mute list writes Default.mute to the user
 * roaming folder.
 */
using Cydevex.JukeDoX.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.SAPI;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class VoiceServiceTests
    {
        [Fact]
        public void SynthesizesEachPieceWithTheSetVoiceAndKeepsTheMuteListInTheUserFolder()
        {
            var folders = new TempAppFolders();
            using (var voice = new VoiceControl(new VoiceControlInitInfo(folders), new VoiceSetting()))
            {
                voice.Setting.SAPIName = voice.SAPI.Voices.First(v => v.Language == SAPIVoiceLanguages.日本語).IDName;
                voice.Mute.Register(new VoiceDictionaryEntry { Word = "えーと", Reading = "" });
                voice.Mute.Save();

                var one = voice.Synth("こんにちは。").WaveBuffer;

                Assert.NotEmpty(one);
                // Two identical sentences must give exactly the bytes of one sentence twice, in
                // order.
                Assert.Equal(one.Concat(one), voice.Synth("こんにちは。こんにちは。").WaveBuffer);
                Assert.Contains(voice.GetSupportedLanguages(), l => l == SAPIVoiceLanguages.日本語);
                Assert.Contains(voice.GetSupportedLanguages(), l => l == SAPIVoiceLanguages.簡体字中国語);
                Assert.True(File.Exists(Path.Combine(folders.UserRomingFolder, "Default.mute")));
            }
        }
    }
}
