using System.Collections.Generic;

namespace Cydevex.Voices
{
    /// <summary>
    /// 読み上げ用にテキストを分割するインターフェースです。
    /// </summary>
    public interface ITextSplitter
    {
        /// <summary>
        /// Splits the text into speakable pieces; joined in order they give the text back.
        /// </summary>
        IEnumerable<string> Split(string text);

        /// <summary>
        /// The exclusive end of the piece that starts at startIndex, at most maxLength characters
        /// on.
        /// </summary>
        int GetNextIndex(string text, int startIndex, int maxLength);

        /// <summary>
        /// The start of the piece that ends at endIndex, at most maxLength characters back.
        /// </summary>
        int GetPrevIndex(string text, int endIndex, int maxLength);
    }
}
