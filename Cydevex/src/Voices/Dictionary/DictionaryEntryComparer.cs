/*
 * Orders dictionary words so that, among words that share a first character, longer ones come
 * first. In every other case it falls back to a current-culture string comparison.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書エントリの語句を比較するクラスを定義します。
    /// </summary>
    public class DictionaryEntryComparer : IComparer<string>
    {
        /// <summary>
        /// 先頭の文字が同じ場合は文字数の多いほうを先として、文字列を比較します。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(string x, string y)
        {
            // string.Compare puts null before any string.
            if (x == null || y == null) return string.Compare(x, y, StringComparison.CurrentCulture);

            if (string.IsNullOrWhiteSpace(x) || string.IsNullOrWhiteSpace(y)) return string.Compare(x, y, StringComparison.CurrentCulture);

            // Example: "東京都" and "東京" share their first character, so the 3-character word returns
            // -1 and sorts before the 2-character one. "大阪" against "東京" is decided by culture
            // order alone.
            if (x[0] != y[0]) return string.Compare(x, y, StringComparison.CurrentCulture);

            var lx = x.Length;
            var ly = y.Length;
            if (lx > ly) return -1; // 左のほうが大
            if (ly > lx) return 1; // 右のほうが大
                                   // 文字数が同値
            return string.Compare(x, y, StringComparison.CurrentCulture);
        }
    }
}
