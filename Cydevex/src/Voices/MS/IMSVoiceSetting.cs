namespace Cydevex.Voices.MS
{
    /// <summary>
    /// SAPI と Speech Platform の声の設定です。
    /// </summary>
    public interface IMSVoiceSetting
    {
        /// <summary>
        /// The IDName of the voice to speak with.
        /// </summary>
        string SAPIName { get; }

        /// <summary>
        /// 0..20, 10 is normal.
        /// </summary>
        int SAPISpeed { get; }

        /// <summary>
        /// 0..100.
        /// </summary>
        int SAPIVolume { get; }

        /// <summary>
        /// 1..5, 3 is medium.
        /// </summary>
        int SAPIPitch { get; }
    }
}
