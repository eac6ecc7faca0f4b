namespace Cydevex.Voices.MS
{
    /// <summary>
    /// 音声のエンジン：SAPI（System.Speech）か Speech Platform（Microsoft.Speech）か。
    /// </summary>
    public enum MSVoiceType
    {
        SAPI,
        MSSP
    }
}
