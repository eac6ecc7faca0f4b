namespace Cydevex.Voices
{
    /// <summary>
    /// 音声の設定を表します。エンジンごとの値は IMSVoiceSetting などが持ちます。
    /// </summary>
    public interface IVoiceSetting
    {
    }
}
