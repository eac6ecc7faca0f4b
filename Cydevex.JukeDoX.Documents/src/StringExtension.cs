/*
 * String helpers used by the document readers for chapter names, newline handling and paragraph
 * splitting, plus a null-tolerant XElement attribute lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents
{
    /// <summary>
    /// 文字列の補助メソッド。章の名前、改行の統一、段落の分割に使う。
    /// </summary>
    static class StringExtension
    {
        /// <summary>
        /// These work as extension calls even on a null string, which a direct instance call cannot
        /// do.
        /// </summary>
        public static bool IsNullOrEmpty(this string self)
        {
            return string.IsNullOrEmpty(self);
        }

        public static bool IsNullOrWhiteSpace(this string self)
        {
            return string.IsNullOrWhiteSpace(self);
        }

        /// <summary>
        /// 最初の行を返す。null は "" になる。
        /// </summary>
        public static string GetFirstLine(this string self)
        {
            if (self == null)
            {
                return "";
            }
            // The line ends at the first CR or LF, so "a\r\nb" gives "a". A string without either
            // is returned whole.
            var index = self.IndexOfAny(new[] { '\r', '\n' });
            return index < 0 ? self : self.Substring(0, index);
        }

        /// <summary>
        /// CR, LF, CRLF のどれも指定の改行にそろえる。System は Environment.NewLine。
        /// </summary>
        internal static string NormalizeNewLine(this string self, NewLine newLine)
        {
            string nl;
            switch (newLine)
            {
                case NewLine.CR:
                    nl = "\r";
                    break;
                case NewLine.LF:
                    nl = "\n";
                    break;
                case NewLine.CRLF:
                    nl = "\r\n";
                    break;
                default:
                    nl = Environment.NewLine;
                    break;
            }
            // "\r\n" is tried first so a CRLF becomes one newline, not two. With LF, "a\r\nb\rc"
            // becomes "a\nb\nc".
            return Regex.Replace(self, "\r\n|\r|\n", nl);
        }

        /// <summary>
        /// 区切りのあとで分け、区切りはその前の片の末尾に残す。"a。b。" は "a。", "b。" になる。
        /// 最後の区切りのあとの残りは、空でなければ一片になる。
        /// </summary>
        public static IEnumerable<string> SplitKeepAfter(this string self, params string[] separators)
        {
            // Empty separators are dropped because IndexOf would match them at start, giving an
            // empty piece without advancing start, so the loop would never end.
            var seps = separators.Where(s => !string.IsNullOrEmpty(s)).ToArray();
            var start = 0;
            while (start < self.Length)
            {
                var end = -1;
                foreach (var sep in seps)
                {
                    var i = self.IndexOf(sep, start, StringComparison.Ordinal);
                    // Of all separators, the one whose match ends earliest wins. On a tie the
                    // first separator in the list is kept.
                    if (i >= 0 && (end < 0 || i + sep.Length < end))
                    {
                        end = i + sep.Length;
                    }
                }
                // With no further separator, the rest of the string is the last piece. An empty
                // input yields no pieces at all.
                if (end < 0)
                {
                    end = self.Length;
                }
                yield return self.Substring(start, end - start);
                start = end;
            }
        }

        /// <summary>
        /// a の末尾の b を取り除く。b が空か見つからなければ a のまま。
        /// </summary>
        public static string Subtract(this string a, string b)
        {
            if (string.IsNullOrEmpty(b))
            {
                return a;
            }
            // The cut is at the last occurrence of b wherever it lies, and everything from there
            // on is dropped, so "abXcd".Subtract("X") gives "ab".
            var index = a.LastIndexOf(b, StringComparison.Ordinal);
            return index < 0 ? a : a.Substring(0, index);
        }

        /// <summary>
        /// 属性の値。属性がなければ null。
        /// </summary>
        public static string GetAttributeValue(this XElement self, XName name)
        {
            return self.Attribute(name)?.Value;
        }
    }
}
