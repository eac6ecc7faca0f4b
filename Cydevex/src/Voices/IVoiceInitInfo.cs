namespace Cydevex.Voices
{
    /// <summary>
    /// 音声の初期化情報のうち、エンジンによらないもの（ミュート辞書、辞書のエクスポート）を表します。
    /// 値は VoiceControlInitInfo が持ちます。
    /// </summary>
    public interface IVoiceInitInfo
    {
    }
}
