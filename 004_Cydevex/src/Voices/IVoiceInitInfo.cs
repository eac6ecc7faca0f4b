namespace Cydevex.Voices
{
    /// <summary>
    /// 音声の初期化情報のうち、エンジンによらないもの（ミュート辞書、辞書のエクスポート）を表します。
    /// </summary>
    public interface IVoiceInitInfo
    {
        string MutePath { get; }

        string MuteExtension { get; }

        string ExportDescription { get; }

        string ExportExtension { get; }
    }
}
