/*
 * Parses an OPF spine itemref into the referenced manifest id and its linear flag.
 */
using System;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
	internal class EPUB2SpineItem
	{
		public string IdRef { get; set; }
		public bool Linear { get; set; }

		public static class Parser
		{
			private static readonly XName idref = XNamespace.None.GetName("idref");
			private static readonly XName linear = XNamespace.None.GetName("linear");

			public static EPUB2SpineItem Parse(XElement e)
			{
				return new EPUB2SpineItem
				{
					IdRef = e.Attribute(idref)?.Value,
					Linear = GetIsLinear(e.Attribute(linear))
				};
			}

			/// <summary>
			/// Linear is false only for a value of no, ignoring case. A missing attribute or any
			/// other value gives true.
			/// </summary>
			private static bool GetIsLinear(XAttribute attr)
			{
				try
				{
					if (attr == null) return true;
					if (StringComparer.OrdinalIgnoreCase.Equals(attr.Value, "no")) return false;
					return true;
				}
				catch (Exception) { return true; }
			}
		}
	}
}
