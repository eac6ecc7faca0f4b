/*
 * Checks whether a pronunciation dictionary entry can be passed to the speech engine.
 */
namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書のエントリが音声エンジンに渡せるかを検査します。
    /// </summary>
    public interface IDictionaryEntryValidator
    {
        bool IsValid(VoiceDictionaryEntry e);
    }
}
