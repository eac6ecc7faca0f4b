/*
 * Reads an NCX navPoint element and its nested navPoint children into a tree by recursing through
 * Parse. Each node gets its play order, label text and a content source resolved against the NCX's
 * Uri. Missing or unusable values become 0 or null instead of throwing. Only elements in the NCX
 * namespace are recognized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3NavPoint
    {
        public Uri ContentSource { get; set; }
        public string LabelText { get; set; }
        public int PlayOrder { get; set; }
        /// <summary>
        /// Direct child nav points in document order; the array is empty, not null, when there are
        /// none.
        /// </summary>
        public DAISY3NavPoint[] Children { get; set; }

        public static class Parser
        {
            public static DAISY3NavPoint Parse(XElement e, Uri uri)
            {
                return new DAISY3NavPoint
                {
                    PlayOrder = GetPlayOrder(e),
                    LabelText = GetText(GetLabel(e)),
                    ContentSource = GetContentSource(e, uri),
                    Children = GetChildren(e)
                        .Select(c => Parse(c, uri))
                        .ToArray(),
                };
            }

            private static Uri GetContentSource(XElement element, Uri ncxUri)
            {
                // An empty or missing src gives null. So does a value the Uri constructor rejects,
                // since every exception is caught.
                var value = element.Element(content)?.Attribute(src)?.Value;
                if (value.IsNullOrEmpty())
                {
                    return null;
                }

                try
                {
                    return new Uri(ncxUri, value);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            private static XElement GetLabel(XElement element)
            {
                return element.Element(navLabel);
            }

            private static string GetText(XElement element)
            {
                if (element == null)
                {
                    return null;
                }
                var t = element.Element(text);
                if (t == null)
                {
                    return null;
                }
                // Value joins all descendant text of the text element; a missing navLabel or text
                // element gives null instead.
                return t.Value;
            }

            private static int GetPlayOrder(XElement element)
            {
                var value = element.Attribute(playOrder)?.Value;
                var v = 0;
                // A missing or non-numeric playOrder gives 0: "3" gives 3, and "x" gives 0.
                if (int.TryParse(value, out v))
                {
                    return v;
                }
                return 0;
            }

            private static IEnumerable<XElement> GetChildren(XElement np)
            {
                return np.Elements(navPoint);
            }

            /// <summary>
            /// The element names below use this namespace, while src and playOrder are unqualified
            /// attributes.
            /// </summary>
            private static readonly XNamespace ncx = XNamespace.Get("http://www.daisy.org/z3986/2005/ncx/");
            private static readonly XName navPoint = ncx.GetName("navPoint");
            private static readonly XName content = ncx.GetName("content");
            private static readonly XName navInfo = ncx.GetName("navInfo");
            private static readonly XName navLabel = ncx.GetName("navLabel");
            private static readonly XName text = ncx.GetName("text");
            private static readonly XName audio = ncx.GetName("audio");
            private static readonly XName img = ncx.GetName("img");
            private static readonly XName src = XNamespace.None.GetName("src");
            private static readonly XName playOrder = XNamespace.None.GetName("playOrder");
        }
    }
}
