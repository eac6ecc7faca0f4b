/*
 * Reads one spine itemref element into the id it refers to and whether it is linear; a missing
 * idref attribute leaves IdRef null.
 */
using System;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    internal class EPUB3SpineItem
    {
        public static class Parser
        {
            private static readonly XName idref = XNamespace.None.GetName("idref");
            private static readonly XName linear = XNamespace.None.GetName("linear");

            public static EPUB3SpineItem Parse(XElement e)
            {
                var result = new EPUB3SpineItem()
                {
                    IdRef = e.Attribute(idref)?.Value,
                    Linear = GetIsLinear(e.Attribute(linear))
                };
                return result;
            }

            /// <summary>
            /// Only a linear value equal to "no", ignoring case, gives false. A missing attribute
            /// or any other value, "yes" included, gives true.
            /// </summary>
            private static bool GetIsLinear(XAttribute attr)
            {
                try
                {
                    if (attr == null)
                        return true;
                    else if (StringComparer.OrdinalIgnoreCase.Equals(attr.Value, "no"))
                        return false;

                    return true;
                }
                catch (Exception)
                {
                    return true;
                }
            }
        }

        public string IdRef { get; set; }
        public bool Linear { get; set; }
    }
}
