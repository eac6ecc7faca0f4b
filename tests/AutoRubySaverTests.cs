/*
 * Reads a text file with one ruby-annotated word and runs AutoRubySaver with a Japanese SAPI
 * voice. It checks that the reading reaches a per-voice sapi_*.dic file only when the reader
 * setting's AutoRegisterRuby is on. With it off, nothing is returned and no dictionary file
 * appears in the roaming folder.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Voices;
using Cydevex.Voices.SAPI;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Cydevex.Tests
{
    public class AutoRubySaverTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegistersTheRubiesOfAReadTextOnlyWhenAutoRegisterIsOn(bool autoRegister)
        {
            var folders = new TempAppFolders();
            var path = Path.Combine(folders.SystemFolder, "本.txt");
            File.WriteAllText(path, "漢字《かんじ》を読む。");
            var setting = new ReaderSetting { AutoRegisterRuby = autoRegister };
            var doc = new Cydevex.JukeDoX.Documents.Texts.Text.TextReader(path, setting, new DocumentReadCacheService(folders))
                .Read(CancellationToken.None).Result;

            using (var voice = new VoiceControl(new VoiceControlInitInfo(folders), new VoiceSetting()))
            {
                // Picks the first voice listed as Japanese so the reading has a voice dictionary
                // to go to; First throws if no such voice is installed.
                voice.Setting.SAPIName = voice.SAPI.Voices.First(v => v.Language == SAPIVoiceLanguages.日本語).IDName;

                var saved = new AutoRubySaver(setting, voice).TrySave(doc.Rubies);

                var dictionaries = Directory.GetFiles(folders.UserRomingFolder, "sapi_*.dic");
                if (autoRegister)
                {
                    Assert.Equal("漢字", saved.Single().Word);
                    Assert.Contains("漢字 かんじ", File.ReadAllText(dictionaries.Single()));
                }
                else
                {
                    Assert.Empty(saved);
                    Assert.Empty(dictionaries);
                }
            }
        }
    }
}
