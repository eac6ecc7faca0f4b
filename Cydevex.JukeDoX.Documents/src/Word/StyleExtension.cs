/*
 * Reads a style's id and its outline level. GetLevel parses the level and clamps it to 0–9, and
 * gives null when the level is missing or can't be parsed. IsHeading doesn't clamp: it is true
 * only when the parsed level already lies in 0–9. So a level of "12" gives 9 from GetLevel but
 * false from IsHeading.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using System;

namespace Cydevex.JukeDoX.Documents.Word
{
    internal static class StyleExtension
    {
        public static string GetStyleId(this Style s) => s?.StyleId?.HasValue == true ? s?.StyleId?.Value : null;

        public static int? GetLevel(this Style s)
        {
            var outlveVal = s?.StyleParagraphProperties?.OutlineLevel?.Val;
            if (string.IsNullOrWhiteSpace(outlveVal))
            {
                return null;
            }
            int lvl = 0;
            if (Int32.TryParse(outlveVal, out lvl))
            {
                // Out-of-range values are pulled to the nearest bound, for example -1 becomes 0
                // and 15 becomes 9.
                if (lvl < 0) { lvl = 0; }
                else if (lvl > 9) { lvl = 9; }
                return lvl;
            }
            return null;
        }

        public static bool IsHeading(this Style s)
        {
            if (s == null)
                return false;

            var outlveVal = s?.StyleParagraphProperties?.OutlineLevel?.Val;
            if (string.IsNullOrWhiteSpace(outlveVal))
            {
                return false;
            }
            int lvl = 0;
            if (Int32.TryParse(outlveVal, out lvl))
            {
                if (lvl >= 0 && lvl <= 9)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
