/*
 * Writes a whole pronunciation dictionary out to some destination.
 */
namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書を書き出します。
    /// </summary>
    public interface IDictionaryWriter
    {
        void Write(IVoiceDictionary d);
    }
}
