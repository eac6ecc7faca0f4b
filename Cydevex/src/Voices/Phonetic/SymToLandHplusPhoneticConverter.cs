/*
 * Converts a romanized pronunciation string to Land-H+ by greedy longest-prefix matching against
 * one static table of notations taken from eight planes of JapanesePhoneticNotation.
 * GetJPNSequence walks the input and emits each match. Convert joins the LandHplus texts of the
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.Voices.Phonetic
{
    /// <summary>
    /// ローマ字表記の発音記号をLand-H+に変換します。
    /// VOICEROIDのsymファイルをLand-H+に変換する場合は、この変換器のConvertを使用できます。
    /// Land-H+をSymファイル表記に変換する場合は、逆引きして使用してください。
    /// ただし、Land-H+での表記は方言などによって異なる場合があるため完全な逆変換は困難です。
    /// </summary>
    public class SymToLandHplusPhoneticConverter : IPhoneticConverter
    {
        /// <summary>
        /// Nulls are removed and the list is sorted by Hitachi length, longest first, so the first
        /// hit in Match is the longest prefix. OrderByDescending is stable, so entries of equal
        /// length keep their plane order.
        /// </summary>
        private static readonly List<JapanesePhoneticNotation> _JPNList =
            JapanesePhoneticNotation.PlaneS1
            .Concat(JapanesePhoneticNotation.PlaneS2)
            .Concat(JapanesePhoneticNotation.PlaneA1)
            .Concat(JapanesePhoneticNotation.PlaneA2)
            .Concat(JapanesePhoneticNotation.PlaneB1)
            .Concat(JapanesePhoneticNotation.PlaneB2)
            .Concat(JapanesePhoneticNotation.PlaneC1)
            .Concat(JapanesePhoneticNotation.PlaneC2)
            .SelectMany(j => j)
            .Where(j => j != null)
            .OrderByDescending(j => j.Hitachi.Length)
            .ToList();

        public static IList<JapanesePhoneticNotation> JPNList { get { return _JPNList; } }

        /// <summary>
        /// このコンバータに発音記号として登録されているものを置換対象として、Land-H+表記に置き換えます。
        /// 置換対象がない部分は読み飛ばされます。
        /// </summary>
        public string Convert(string sym)
        {
            return string.Concat(GetJPNSequence(sym).Select(j => j.LandHplus));
        }

        private IEnumerable<JapanesePhoneticNotation> GetJPNSequence(string sym)
        {
            var s = sym;
            while (s.Any())
            {
                var j = Match(s);
                if (j != null)
                {
                    yield return j;
                    s = s.Substring(j.Hitachi.Length);
                }
                else
                {
                    // Example: with entries "ab" and "a", the input "xabc" skips "x", matches
                    // "ab", and then skips "c" unless some entry matches at that point.
                    s = s.Substring(1);
                }
            }
        }

        private JapanesePhoneticNotation Match(string str)
        {
            foreach(var j in JPNList)
            {
                if(str.StartsWith(j.Hitachi)) return j;
            }
            return null;
        }
    }
}
