/*
 * Parses one OPF manifest item element into its id, media type, target Uri and nav flag.
 */
using System;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
	internal class EPUB2ManifestItem
	{
		public string ID { get; set; }
		public string MediaType { get; set; }
		public Uri Ref { get; set; }
		public bool Nav { get; private set; }

		public static class Parser
		{
			private static readonly XName id = XNamespace.None.GetName("id");
			private static readonly XName href = XNamespace.None.GetName("href");
			private static readonly XName mediatype = XNamespace.None.GetName("media-type");
			private static readonly XName properties = XNamespace.None.GetName("properties");
			public static EPUB2ManifestItem Parse(XElement e, Uri docUri)
			{
				return new EPUB2ManifestItem
				{
					ID = e.Attribute(id)?.Value,
					MediaType = e.Attribute(mediatype)?.Value,
					Ref = GetUri(e.Attribute(href)?.Value, docUri),
					Nav = GetNav(e.Attribute(properties)?.Value)
				};
			}

			private static Uri GetUri(string value, Uri uri)
			{
				// The href is resolved against docUri, so a relative path lands next to the
				// document that lists it.
				return new Uri(uri, value);
			}

			private static bool GetNav(string value)
			{
				if (value.IsNullOrWhiteSpace())
				{
					return false;
				}
				// Only a properties value equal to nav, ignoring case, sets Nav. A list such as
				// "nav scripted" gives false.
				return value.Equals("nav", StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
