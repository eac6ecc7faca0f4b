/*
 * Shows the dictionary manager and the add and modify windows, and imports or exports a given
 * voice dictionary. Word and reading default to null when they are not passed.
 */
using Cydevex.Voices.Dictionary;

namespace Cydevex.JukeDoX.Voices
{
    public interface IVoiceDictionaryService
    {
        void ShowManager();
        void ShowAdd(IVoiceDictionary d, string word = null, string reading = null);
        void ShowModify(IVoiceDictionary d, VoiceDictionaryEntry e);
        void Export(IVoiceDictionary d);
        void Import(IVoiceDictionary d);
    }
}
