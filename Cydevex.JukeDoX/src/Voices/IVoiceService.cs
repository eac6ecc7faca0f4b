/*
 * Gives access to voice settings, the mute dictionary, the text splitter and the MSVoiceControl.
 * It synthesizes a string into SynthesizedData, returns a dictionary for a context string, and
 * lists the supported languages.
 */
using Cydevex.JukeDoX.Voices.Mute;
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.MS;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Voices
{
    public interface IVoiceService
    {
        VoiceSetting Setting { get; }
        MuteDictionary Mute { get; }
        ITextSplitter Splitter { get; }
        MSVoiceControl SAPI { get; }

        SynthesizedData Synth(string texttoread);
        IVoiceDictionary GetDictionary(string context);
        IEnumerable<VoiceLanguage> GetSupportedLanguages();
    }
}
