/*
 * Tests the SAPI user dictionary and the mute dictionary through their files. It covers
 * registering entries, the dirty flag around Save, UnRegister and Restore, reading a saved file
 * back through a fresh instance, export and import in the text format, and the edit model's save
 * and overwrite steps. Each dictionary is built from a language plus a reader and a writer that
 * share one init, so a second instance over the same init sees what the first one saved.
 */
using Cydevex.JukeDoX.Voices.Mute;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.SAPI;
using Cydevex.Voices.SAPI.UserDictionary;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class VoiceDictionaryTests
    {
        /// <summary>
        /// Returns a new instance on each call, so a dictionary made after a Save shows what the
        /// file holds rather than what is in memory.
        /// </summary>
        private static SAPIDictionary NewDictionary(VoiceTestInit init)
        {
            var ja = SAPIVoiceLanguages.日本語;
            return new SAPIDictionary(ja, new SAPIDictionaryReader(ja, init), new SAPIDictionaryWriter(ja, init));
        }

        [Fact]
        public void RegisterSaveRestoreThroughItsFile()
        {
            var init = new VoiceTestInit();
            var d = NewDictionary(init);
            d.Register(new VoiceDictionaryEntry { Word = "橋", Reading = "はし" });
            // Registering an existing word again does not replace it; the new entry is renamed
            // with a full-width counter, and Register returns the renamed entry.
            Assert.Equal("橋（１）", d.Register(new VoiceDictionaryEntry { Word = "橋", Reading = "きょう" }).Word);
            Assert.True(d.IsDirty());
            d.Save();
            Assert.True(File.Exists(Path.Combine(init.DictFolder, "sapi_ja.dic")));
            Assert.False(d.IsDirty());

            d.UnRegister("橋");
            Assert.True(d.IsDirty());
            // Restore drops the unsaved removal and brings back both saved entries, with the
            // renamed one listed first.
            d.Restore();
            Assert.Equal(new[] { "橋（１）", "橋" }, d.Select(e => e.Word));
            Assert.Equal("きょう", NewDictionary(init).Get("橋（１）").Reading);

            // every word removed and saved: the file is emptied, so the next start loads none
            foreach (var w in d.Select(e => e.Word).ToArray()) d.UnRegister(w);
            d.Save();
            Assert.False(d.IsDirty());
            Assert.Empty(NewDictionary(init));
        }

        [Fact]
        public void ExportedFileImportsTheSameEntries()
        {
            var init = new VoiceTestInit();
            var d = NewDictionary(init);
            // One entry carries a non-default Kind, so the export and import round trip covers
            // that field too.
            d.Register(new VoiceDictionaryEntry { Word = "東京", Reading = "とうきょう", Kind = 1 });
            d.Register(new VoiceDictionaryEntry { Word = "橋", Reading = "はし" });
            var path = Path.Combine(init.DictFolder, "export.txt");
            // The import must give the same entries in the same order, compared with
            // DictionaryEntryEqualityComparer.
            using (var w = new DictionaryWriter(path)) w.Write(d);
            using (var r = new DictionaryReader(File.OpenText(path)))
                Assert.Equal(d, r.GetEntries(), new DictionaryEntryEqualityComparer());
        }

        [Fact]
        public void EditModelSavesAndOverwrites()
        {
            var d = NewDictionary(new VoiceTestInit());
            var m = new SAPIDictionaryEditModel();
            // A word not yet in the dictionary needs saving and is not an overwrite; after Save
            // the model no longer needs saving.
            m.Init(null, d, "東京", "とうきょう");
            Assert.True(m.IsNeedSave());
            Assert.False(m.IsOverwriting());
            m.Save();
            Assert.False(m.IsNeedSave());

            m.Reading = "とーきょー";
            // Changing the reading of a saved word turns the next save into an overwrite.
            // Overwrite replaces the entry instead of adding a renamed one, so the dictionary
            // still holds a single entry.
            Assert.True(m.IsOverwriting());
            m.Overwrite();
            Assert.Equal("とーきょー", d.Single().Reading);
        }

        [Fact]
        public void MuteDictionaryIsSavedAndLoadedAgain()
        {
            var path = Path.Combine(TempAppFolders.NewFolder(), "words.mute");
            var mute = new MuteDictionary(new MuteDictionaryReader(path), new MuteDictionaryWriter(path));
            mute.Register(new VoiceDictionaryEntry { Word = "えーと", Reading = "" });
            mute.Save();
            // made as the program makes it: the writer for the same file exists before the reader reads
            var again = new MuteDictionary(new MuteDictionaryReader(path), new MuteDictionaryWriter(path));
            Assert.Equal("えーと", again.Single().Word);
            Assert.False(again.IsDirty());
        }
    }
}
