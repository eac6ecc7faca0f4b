/*
 * Parses an EPUB 2 OPF package document from its XML text and exposes the book title, manifest
 * items, spine order, navigation document URI and metadata properties. The constructor parses the
 * text once and hands the XDocument to the nested Parser. Each Parser method reads that document
 * independently and fills one read-only property, so the order of the calls does not matter.
 * Manifest items are parsed with the package URI. The navigation lookup parses the manifest again
 * on its own rather than reading the Manifest property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using Cydevex.JukeDoX.Documents.DublinCore;
using Cydevex.JukeDoX.Documents.EBook;
using Cydevex.JukeDoX.Documents.MetaData;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    internal class EPUB2OpfDocument
    {
        private readonly XDocument document;
        public EPUB2OpfDocument(string src, System.Uri uri)
        {
            this.Uri = uri;
            this.document = XDocument.Parse(src);

            this.Name = Parser.GetName(document);
            this.Manifest = Parser.GetManifext(document, uri);
            this.NavigationRef = Parser.GetNavigationRef(document, uri);
            this.Spine = Parser.GetSpine(document);
            this.MetaData = Parser.GetMetaData(document);

        }

        public System.Uri Uri
        {
            get;
        }

        public string Name
        {
            get;
        }

        public IList<EPUB2ManifestItem> Manifest
        {
            get;
        }

        public System.Uri NavigationRef
        {
            get;
        }

        public IList<EPUB2SpineItem> Spine
        {
            get;
        }

        public IList<Property> MetaData
        {
            get;
        }

        private static class Parser
        {
            private static readonly XNamespace opfNs = XNamespace.Get("http://www.idpf.org/2007/opf");
            private static readonly XNamespace dcNs = XNamespace.Get("http://purl.org/dc/elements/1.1/");

            private static readonly XName metadataName = opfNs.GetName("metadata");

            private static readonly XName metaName = opfNs.GetName("meta");
            public static string GetName(XDocument document)
            {
                // Only the first dc:title inside metadata is used. A missing metadata or title
                // element yields null rather than an exception.
                return document.Root.Element(metadataName)?.Element(dcNs.GetName("title"))?.Value;
            }

            private static readonly XName manifestName = opfNs.GetName("manifest");
            private static readonly XName itemName = opfNs.GetName("item");

            public static IList<EPUB2ManifestItem> GetManifext(XDocument document, System.Uri uri)
            {
                // The root must have a manifest element. Items keep their document order, and each
                // is parsed together with the package URI.
                return document.Root.Element(manifestName).Elements(itemName).Select(e => EPUB2ManifestItem.Parser.Parse(e, uri)).ToList();
            }

            private static readonly XName spineName = opfNs.GetName("spine");
            private static readonly XName itemrefName = opfNs.GetName("itemref");
            private static readonly XName toc = XNamespace.None.GetName("toc");
            public static System.Uri GetNavigationRef(XDocument document, System.Uri uri)
            {
                var spine = document.Root.Element(spineName);
                // The spine must carry a toc attribute naming a manifest ID; for example,
                // toc="ncx" selects the item whose id is "ncx" and returns its Ref.
                var ncxid = spine.Attribute(toc).Value;
                return document.Root.Element(manifestName)
                    .Elements(itemName)
                    .Select(e => EPUB2ManifestItem.Parser.Parse(e, uri))
                    .First(e => e.ID == ncxid).Ref;
            }

            public static IList<Property> GetMetaData(XDocument document)
            {
                // Every metadata element under the root contributes, and the resulting list keeps
                // the elements' document order.
                return GetMetaData(document.Root.Elements(metadataName)).ToList();
            }

            private static IEnumerable<Property> GetMetaData(IEnumerable<XElement> meta)
            {
                // Descendants walks every nested element below metadata, not only direct children.
                // Elements that map to no property are dropped here.
                foreach (var item in meta.Descendants())
                {
                    var p = CreatePropery(item);
                    if (p != null)
                        yield return p;
                }
            }

            private static XName name = XNamespace.None.GetName("name");
            private static XName content = XNamespace.None.GetName("content");
            private static Property CreatePropery(XElement item)
            {
                // Dublin Core elements are recognised by namespace alone. A name for which
                // DublinCoreParser gives no template is skipped, and otherwise the element's text
                // becomes the value.
                if (item.Name.Namespace == dcNs)
                {
                    var p = DublinCoreParser.GetTemplate(item.Name);
                    if (p == null)
                        return null;

                    p.Value = item.Value;
                    return p;
                }
                else if (item.Name == metaName)
                {
                    // OPF meta elements become EpubOption properties that pair their name and
                    // content attributes.
                    return new Property(item.GetAttributeValue(name), PropertyType.EpubOption, item.GetAttributeValue(content));
                }

                return null;
            }

            public static IList<EPUB2SpineItem> GetSpine(XDocument document)
            {
                // Itemrefs keep document order, which is the order in which EPUB2Package loads
                // content documents.
                return document.Root.Element(spineName).Elements(itemrefName).Select(e => EPUB2SpineItem.Parser.Parse(e)).ToList();
            }
        }
    }
}
