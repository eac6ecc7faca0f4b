/*
 * Declares a single string-to-string conversion of a phonetic symbol.
 */
namespace Cydevex.Voices.Phonetic
{
    /// <summary>
    /// 発音記号を別の表記に変換します。
    /// </summary>
    public interface IPhoneticConverter
    {
        string Convert(string sym);
    }
}
