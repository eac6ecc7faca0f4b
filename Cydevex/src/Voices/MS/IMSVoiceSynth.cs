/*
 * Lets MSVoiceControl send a synthesis to the engine whose Voices array holds the chosen voice.
 */
namespace Cydevex.Voices.MS
{
    /// <summary>
    /// 1 つのエンジンで音声を合成します。
    /// </summary>
    internal interface IMSVoiceSynth
    {
        IMSVoice[] Voices { get; }

        SynthesizedData Synth(string taggedText, IMSVoice v, IMSVoiceSetting setting);
    }
}
