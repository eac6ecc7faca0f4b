/*
 * Reads one OPF manifest item element into its id, media type, reference URI and a flag for the
 * nav property. Attributes are looked up with no namespace, and a missing id or media-type
 * attribute leaves that property null.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    internal class EPUB3ManifestItem
    {
        public static class Parser
        {
            private static readonly XName id = XNamespace.None.GetName("id");
            private static readonly XName href = XNamespace.None.GetName("href");
            private static readonly XName mediatype = XNamespace.None.GetName("media-type");
            private static readonly XName properties = XNamespace.None.GetName("properties");

            /// <summary>
            /// The href is resolved against the URI of the document that holds the manifest. For
            /// example, "text/ch1.xhtml" against a package document at /OEBPS/content.opf gives
            /// /OEBPS/text/ch1.xhtml.
            /// </summary>
            public static EPUB3ManifestItem Parse(XElement e, Uri docUri)
            {
                var result = new EPUB3ManifestItem()
                {
                    ID = e.Attribute(id)?.Value,
                    MediaType = e.Attribute(mediatype)?.Value,
                    Ref = GetUri(e.Attribute(href)?.Value, docUri),
                    Nav = GetNav(e.Attribute(properties)?.Value)
                };
                return result;
            }

            private static Uri GetUri(string value, Uri uri)
            {
                return new Uri(uri, value);
            }

            private static bool GetNav(string value)
            {
                // A missing or blank properties attribute means no nav. Otherwise "nav" must
                // appear as a whole token, matched ignoring case, so "navigation" does not count.
                if (value.IsNullOrWhiteSpace())
                {
                    return false;
                }
                else
                {
                    // properties is a space-separated list, such as "nav scripted".
                    return value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Contains("nav", StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        public string ID { get; set; }
        public string MediaType { get; set; }

        public Uri Ref { get; set; }
        public bool Nav { get; private set; }
    }
}
