namespace Cydevex.Voices.MS
{
    /// <summary>
    /// SAPI と Speech Platform の初期化情報：発音辞書の置き場所と Speech Platform を使うかどうか。
    /// </summary>
    public interface IMSVoiceInitInfo
    {
        string DictFolder { get; }

        string DictPrefix { get; }

        string DictExtension { get; }

        bool MSSPEnabled { get; }
    }
}
