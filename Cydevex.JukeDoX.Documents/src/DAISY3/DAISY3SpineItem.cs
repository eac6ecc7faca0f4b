/*
 * Parses one OPF spine entry from XML: its idref attribute and whether the item is linear.
 */
using System;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3SpineItem
    {
        public string IdRef { get; set; }

        public bool Linear { get; set; }

        public static class Parser
        {
            private static readonly XName idref = XNamespace.None.GetName("idref");
            private static readonly XName linear = XNamespace.None.GetName("linear");

            public static DAISY3SpineItem Parse(XElement e)
            {
                // A missing idref gives a null IdRef.
                return new DAISY3SpineItem
                {
                    IdRef = e.Attribute(idref)?.Value,
                    Linear = GetIsLinear(e.Attribute(linear))
                };
            }

            private static bool GetIsLinear(XAttribute attr)
            {
                try
                {
                    // Linear is false only for 'no' in any letter case. A missing attribute, any
                    // other value and any exception all count as linear.
                    if (attr == null)
                        return true;

                    if (StringComparer.OrdinalIgnoreCase.Equals(attr.Value, "no"))
                        return false;

                    return true;
                }
                catch (Exception)
                {

                    return true;
                }
            }
        }
    }
}
