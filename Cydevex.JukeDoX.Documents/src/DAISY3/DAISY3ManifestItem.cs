/*
 * Holds one OPF manifest entry read from an XML element: id, media type, href resolved to an
 * absolute Uri against the document's Uri, and a nav flag. The attribute names have no namespace,
 * and a missing id or media-type leaves that property null.
 */
using System;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3ManifestItem
    {
        public string ID
        {
            get; set;
        }

        public string MediaType
        {
            get; set;
        }

        public Uri Ref
        {
            get; set;
        }

        public bool Nav
        {
            get; private set;
        }

        public static class Parser
        {
            public static DAISY3ManifestItem Parse(XElement e, Uri docUri)
            {
                return new DAISY3ManifestItem
                {
                    ID = e.Attribute(id)?.Value,
                    MediaType = e.Attribute(mediatype)?.Value,
                    Ref = GetUri(e.Attribute(href)?.Value, docUri),
                    Nav = GetNav(e.Attribute(properties)?.Value),
                };
            }

            private static Uri GetUri(string value, Uri uri)
            {
                return new Uri(uri, value);
            }

            private static bool GetNav(string value)
            {
                if (value.IsNullOrWhiteSpace())
                {
                    return false;
                }
                // The whole value must equal "nav" ignoring case, so a list such as "nav scripted"
                // gives false.
                return value.Equals("nav", StringComparison.OrdinalIgnoreCase);
            }

            private static readonly XName id = XNamespace.None.GetName("id");
            private static readonly XName href = XNamespace.None.GetName("href");
            private static readonly XName mediatype = XNamespace.None.GetName("media-type");
            private static readonly XName properties = XNamespace.None.GetName("properties");
        }
    }
}
