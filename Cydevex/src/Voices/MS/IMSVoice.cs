using System.Globalization;

namespace Cydevex.Voices.MS
{
    /// <summary>
    /// SAPI と Speech Platform のインストール済みの声を表します。
    /// </summary>
    public interface IMSVoice
    {
        CultureInfo Culture { get; }

        /// <summary>
        /// The engine's voice name, which IMSVoiceSetting.SAPIName refers to.
        /// </summary>
        string IDName { get; }

        /// <summary>
        /// Null when no catalogue language matches the voice's culture.
        /// </summary>
        VoiceLanguage Language { get; }

        MSVoiceType EngineType { get; }
    }
}
