/*
 * Extension methods that turn the SMIL XML elements of a DAISY 3 book into element objects and
 * read their attributes. CreateElement maps a child's local name, ignoring its namespace, to a
 * SMIL element type. The three Create*Children methods keep only the results that implement the
 * interface allowed under their parent. Source attributes are resolved against the SMIL file's
 * URI, and clip times are converted to TimeSpan by a nested parser that takes full clock values,
 * partial clock values and time counts. A missing element or attribute gives null for ids and
 * sources and a zero TimeSpan for clip times.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    static class DAISY3SmilElementFactory
    {
        public static string GetId(this XElement elem)
        {
            if (elem == null)
                return null;

            // Only an unqualified id attribute is read; the result is null when the element or the
            // attribute is missing.
            return elem.Attribute(XNamespace.None.GetName("id"))?.Value;
        }

        /// <summary>
        /// 子要素を列挙し、SmilBody下に出現できるものだけを列挙する。
        /// </summary>
        /// <param name="e"></param>
        /// <param name="smilUri"></param>
        /// <returns></returns>
        public static IDAISY3SmilBodyChild[] CreateBodyChildren(this XElement e, Uri smilUri)
        {
            // Children with unknown names map to null and are dropped, as is any element whose
            // type does not implement IDAISY3SmilBodyChild; the children kept stay in XML order.
            return e.Elements()
                .Select(c => CreateElement(c, smilUri))
                .Where(c => c != null)
                .OfType<IDAISY3SmilBodyChild>()
                .ToArray();
        }

        /// <summary>
        /// 子要素を列挙し、Seq下に出現できるものだけを列挙する。
        /// </summary>
        /// <param name="e"></param>
        /// <param name="smilUri"></param>
        /// <returns></returns>
        public static IDAISY3SmilSeqChild[] CreateSeqChildren(this XElement e, Uri smilUri)
        {
            // Same filtering, with IDAISY3SmilSeqChild as the allowed type.
            return e.Elements()
                .Select(c => CreateElement(c, smilUri))
                .Where(c => c != null)
                .OfType<IDAISY3SmilSeqChild>()
                .ToArray();
        }

        /// <summary>
        /// 子要素を列挙し、par下に出現できるものだけを列挙する。
        /// </summary>
        /// <param name="e"></param>
        /// <param name="smilUri"></param>
        /// <returns></returns>
        public static IDAISY3SmilParChild[] CreateParChildren(this XElement e, Uri smilUri)
        {
            // Same filtering, with IDAISY3SmilParChild as the allowed type.
            return e.Elements()
                .Select(c => CreateElement(c, smilUri))
                .Where(c => c != null)
                .OfType<IDAISY3SmilParChild>()
                .ToArray();
        }

        /// <summary>
        /// Text要素からsrcを取り出す。
        /// </summary>
        /// <param name="texte"></param>
        /// <param name="smilUri"></param>
        /// <returns></returns>
        public static Uri GetTextSource(this XElement texte, Uri smilUri)
        {
            if (texte == null)
                return null;

            XAttribute src = texte.Attribute(XNamespace.None.GetName("src"));
            // A relative src is resolved against the SMIL file, e.g. 'book.xml#p1' in
            // '.../sub/a.smil' gives '.../sub/book.xml#p1'; an absolute src is kept as it is.
            if (src != null)
                return new Uri(smilUri, src.Value);

            return null;
        }

        /// <summary>
        /// Audio要素からsrcを取り出す。
        /// </summary>
        /// <param name="audioe"></param>
        /// <param name="smilUri"></param>
        /// <returns></returns>
        public static Uri GetAudioSource(this XElement audioe, Uri smilUri)
        {
            if (audioe == null)
                return null;

            XAttribute src = audioe.Attribute(XNamespace.None.GetName("src"));
            // Resolved against the SMIL file in the same way as a text source.
            if (src != null)
                return new Uri(smilUri, src.Value);

            return null;
        }

        /// <summary>
        /// Audio要素からclipBegin属性を取り出す。
        /// </summary>
        /// <param name="audioe"></param>
        /// <returns></returns>
        public static TimeSpan GetAudioClipBegin(this XElement audioe)
        {
            if (audioe == null)
                return new TimeSpan(0);

            XAttribute cb = audioe.Attribute(XNamespace.None.GetName("clipBegin"));
            // A missing clipBegin means the clip starts at zero.
            if(cb != null)
                return Daisy3AudioTimeCodeParser.GetDaisy3TimeSpan(cb.Value);

            return new TimeSpan(0);
        }

        /// <summary>
        /// Audio要素からclipEnd属性を取り出す。
        /// </summary>
        /// <param name="audioe"></param>
        /// <returns></returns>
        public static TimeSpan GetAudioClipEnd(this XElement audioe)
        {
            if (audioe == null)
                return new TimeSpan(0);

            XAttribute ce = audioe.Attribute(XNamespace.None.GetName("clipEnd"));
            // A missing clipEnd also gives a zero TimeSpan rather than null.
            if (ce != null)
                return Daisy3AudioTimeCodeParser.GetDaisy3TimeSpan(ce.Value);

            return new TimeSpan(0);
        }

        /// <summary>
        /// Image要素からsrc属性を取り出す。
        /// </summary>
        /// <param name="imge"></param>
        /// <param name="smilUri"></param>
        /// <returns></returns>
        public static Uri GetImageSource(this XElement imge, Uri smilUri)
        {
            if (imge == null)
                return null;

            XAttribute src = imge.Attribute(XNamespace.None.GetName("src"));
            // Resolved against the SMIL file like the other sources.
            if (src != null)
                return new Uri(smilUri, src.Value);

            return null;
        }

        private static IDAISY3SmilElement CreateElement(XElement c, Uri smilUri)
        {
            // Only the local name is matched, so the same name in any namespace gives the same
            // type; names other than the five listed give null.
            switch (c.Name.LocalName)
            {
                case seq:
                    return new DAISY3SmilSeqElement(c, smilUri);
                case par:
                    return new DAISY3SmilParElement(c, smilUri);
                case text:
                    return new DAISY3Text(c, smilUri);
                case audio:
                    return new DAISY3Audio(c, smilUri);
                case img:
                    return new DAISY3Image(c, smilUri);
                default:
                    return null;
            }
        }

        private const string seq = "seq";
        private const string par = "par";
        private const string text = "text";
        private const string audio = "audio";
        private const string img = "img";
        private const string a = "a";

        private static class Daisy3AudioTimeCodeParser
        {
            /*
               時分秒のコードは３種類
                 完全表現 00:00:00 -> 00:00:00.000
                 一部省略 00:00    -> 00:00:00.000
                 TimeCountValue 10s,10.123s,11ms,10min,10h  -> 10000,10123,11,600000,36000000(msに換算)

             */

            /// <summary>
            /// Daisy3の時分秒をTIMESPANに変換
            /// </summary>
            /// <param name="timecode"></param>
            /// <returns></returns>
            public static TimeSpan GetDaisy3TimeSpan(string timecode)
            {
                // string.Replace removes every 'npt=' it finds, so 'npt=10s' is parsed as '10s'.
                timecode = timecode.Replace("npt=", ""); //先頭についてまわるので抹削しておく

                switch (DetectFormat(timecode))
                {
                    case Daisy3TimeCodeFormat.FullClockValue:
                        return ParseFullClockValue(timecode);

                    case Daisy3TimeCodeFormat.PartialClockValue:
                        return ParsePartialClockValue(timecode);

                    default:
                        return ParseTimeCountValue(timecode);
                }
            }

            /// <summary>
            /// タイムコードがどのフォーマットかを判定して返す
            /// </summary>
            /// <param name="timecode"></param>
            /// <returns></returns>
            private static Daisy3TimeCodeFormat DetectFormat(string timecode)
            {
                // The format is picked by counting the colon-separated parts: '1:02:03.5' has
                // three, '2:03' has two and '10s' has one. Any count other than two or three is
                // read as a time count.
                switch (timecode.Split(':').Count())
                {
                    case 2:
                        return Daisy3TimeCodeFormat.PartialClockValue;
                    case 3:
                        return Daisy3TimeCodeFormat.FullClockValue;
                    default:
                        return Daisy3TimeCodeFormat.TimeCountValue;
                }
            }

            /// <summary>
            /// Daisy3フルフォーマット H:M:S -> MS
            /// </summary>
            /// <param name="timecode"></param>
            /// <returns></returns>
            private static TimeSpan ParseFullClockValue(string timecode)
            {
                string[] times = timecode.Split(':');
                // Hours and minutes must be integers, while seconds may have a fraction with '.'
                // as the separator; e.g. '1:02:03.5' gives 3600 + 120 + 3.5 = 3723.5 seconds.
                // Parse throws FormatException on other text.
                long h = long.Parse(times[0]);
                long m = long.Parse(times[1]);
                double s = double.Parse(times[2], CultureInfo.InvariantCulture);                               //ミリ秒は0.000と予測される

                // The sum is in ticks, and the cast drops any fraction of a tick.
                var tick = (long)(h * hCoef + m * minCoef + s * sCoef);
                return new TimeSpan(tick);
            }

            /// <summary>
            /// Daisy3省略フォーマット M:S -> MS
            /// </summary>
            /// <param name="timecode"></param>
            /// <returns></returns>
            private static TimeSpan ParsePartialClockValue(string timecode)
            {
                string[] times = timecode.Split(':');
                // E.g. '2:03.25' gives 2 × 60 + 3.25 = 123.25 seconds.
                long m = long.Parse(times[0]);
                double s = double.Parse(times[1], CultureInfo.InvariantCulture);                               //ミリ秒は0.000と予測される

                var tick = (long)(m * minCoef + s * sCoef);
                return new TimeSpan(tick);
            }

            /// <summary>
            /// タイムカウント - Timespanに変換
            /// </summary>
            /// <param name="timecode"></param>
            /// <returns></returns>
            private static TimeSpan ParseTimeCountValue(string timecode)
            {
                // Seconds are the default unit, so a bare number such as '10' means 10 seconds.
                long coef = sCoef;
                // 'ms' has to be tested before the plain seconds case because it also ends in 's';
                // the unit text is removed before parsing.
                if (timecode.EndsWith("ms", StringComparison.InvariantCultureIgnoreCase))
                {
                    timecode = timecode.Replace("ms", "");
                    coef = msCoef;
                }
                else if (timecode.EndsWith("min", StringComparison.InvariantCultureIgnoreCase))
                {
                    timecode = timecode.Replace("min", "");
                    coef = minCoef;
                }

                else if (timecode.EndsWith("h", StringComparison.InvariantCultureIgnoreCase))
                {
                    timecode = timecode.Replace("h", "");
                    coef = hCoef;
                }

                // Every remaining 's' is removed, which strips the seconds suffix; e.g. '10.123s'
                // becomes '10.123', which gives 10.123 × 10,000,000 = 101,230,000 ticks.
                timecode = timecode.Replace("s", "");

                // '11ms' arrives here as '11' with the millisecond factor, giving 11 × 10,000 =
                // 110,000 ticks.
                var tick = (long)(double.Parse(timecode, CultureInfo.InvariantCulture) * coef);
                return new TimeSpan(tick);
            }

            private enum Daisy3TimeCodeFormat
            {
                FullClockValue = 0,                                          //number:number:number.number
                PartialClockValue = 1,                                       //number:number
                TimeCountValue = 2                                           //number(h|min|s|ms)
            };

            /// <summary>
            /// Unit factors in TimeSpan ticks, where one tick is 100 nanoseconds.
            /// </summary>
            private static readonly long msCoef = TimeSpan.TicksPerMillisecond;
            private static readonly long sCoef = TimeSpan.TicksPerSecond;
            private static readonly long minCoef = TimeSpan.TicksPerMinute;
            private static readonly long hCoef = TimeSpan.TicksPerHour;
        }
    }
}
