/*
 * Joins lines with the platform newline. Split first converts CRLF, CR and LF endings to the
 * platform newline and then splits the text after each line break.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Cydevex.JukeDoX.Documents
{
    class TextUtil
    {
        static readonly string spl = Environment.NewLine;

        public TextUtil()
        {
        }

        public string Join(IEnumerable<string> ss)
        {
            return string.Join(spl, ss);
        }

        public IEnumerable<string> Split(string s)
        {
            var sn = s.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", Environment.NewLine);
            // The lookbehind keeps the line break on each piece: "a\nb" on Windows gives "a\r\n"
            // and "b".
            return Regex.Split(sn, "(?<=\r\n)");
        }
    }
}
