/*
 * Parses the OPF package document with LINQ to XML and fills title, manifest, navigation URI,
 * spine and metadata in the constructor. Lookups use the OPF namespace on the root's metadata,
 * manifest and spine elements, and each of these must be present. Manifest items are parsed with
 * the OPF's own URI so their references resolve relative to it.
 */
using Cydevex.JukeDoX.Documents.DublinCore;
using Cydevex.JukeDoX.Documents.EBook;
using Cydevex.JukeDoX.Documents.MetaData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    class EPUB3OpfDocument
    {
        private readonly XDocument document;

        public  EPUB3OpfDocument(string src, Uri uri)
        {
            Uri = uri;
            document = XDocument.Parse(src);
            Name = Parser.GetName(document);
            // The OPF URI is passed along so each item's href becomes an absolute Ref.
            Manifest = Parser.GetManifext(document, uri);
            NavigationRef = Parser.GetNavigationRef(document, uri);
            Spine = Parser.GetSpine(document);
            MetaData = Parser.GetMetaData(document);
        }

        public Uri Uri { get; }
        public string Name { get; }

        public IList<EPUB3ManifestItem> Manifest { get; }
        public Uri NavigationRef { get; }
        public IList<EPUB3SpineItem> Spine { get; }
        public IList<Property> MetaData { get; }

        static class Parser
        {
            /// <summary>
            /// dc elements are matched by namespace, and OPF elements by their qualified names
            /// below.
            /// </summary>
            static readonly XNamespace dcNs = XNamespace.Get("http://purl.org/dc/elements/1.1/");
            static readonly XNamespace opfNs = XNamespace.Get("http://www.idpf.org/2007/opf");
            static readonly XName metadataName = opfNs.GetName("metadata");
            static readonly XName metaName = opfNs.GetName("meta");
            static readonly XName manifestName = opfNs.GetName("manifest");
            static readonly XName itemName = opfNs.GetName("item");
            static readonly XName spineName = opfNs.GetName("spine");
            static readonly XName itemrefName = opfNs.GetName("itemref");

            /// <summary>
            /// These attributes are unqualified, so they live in the empty namespace.
            /// </summary>
            static readonly XName name = XNamespace.None.GetName("name");
            static readonly XName property = XNamespace.None.GetName("property");
            static readonly XName content = XNamespace.None.GetName("content");

            public static string GetName(XDocument document)
            {
                var title = document.Root.Element(metadataName).Element(dcNs.GetName("title"));
                // A metadata element without a dc:title gives a null Name.
                return title?.Value;
            }

            public static IList<EPUB3ManifestItem> GetManifext(XDocument document,Uri uri)
            {
                return document.Root.Element(manifestName).Elements(itemName)
                    .Select(e => EPUB3ManifestItem.Parser.Parse(e,uri))
                    .ToList();
            }

            public static Uri GetNavigationRef(XDocument document, Uri uri)
            {
                // The manifest is parsed again here, and the Ref of the first item flagged Nav is
                // taken; First throws when no item is flagged.
                return document.Root.Element(manifestName).Elements(itemName)
                    .Select(e => EPUB3ManifestItem.Parser.Parse(e,uri))
                    .First(e => e.Nav).Ref;
            }

            public static IList<Property> GetMetaData(XDocument document)
            {
                // Every metadata element under the root is read; when there are none the list is
                // empty.
                return GetMetaData(document.Root.Elements(metadataName)).ToList();
            }

            static IEnumerable<Property> GetMetaData(IEnumerable<XElement> meta)
            {
                // Descendants reaches elements at any depth, and elements that yield no property
                // are dropped.
                foreach (var item in meta.Descendants())
                {
                    var property = CreatePropery(item);
                    if (property != null)
                    {
                        yield return property;
                    }
                }
            }

            static Property CreatePropery(XElement item)
            {

                if (item.Name.Namespace == dcNs)
                {
                    // A dc element with no template is skipped; otherwise the template takes the
                    // element's text as its value.
                    var templ = DublinCoreParser.GetTemplate(item.Name);
                    if (templ != null)
                    {
                        templ.Value = item.Value;
                        return templ;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (item.Name == metaName)
                {
                    // EPUB 3 meta carries property and its text; the older form carries name and content.
                    return new Property(item.GetAttributeValue(name) ?? item.GetAttributeValue(property),
                        PropertyType.EpubOption, item.GetAttributeValue(content) ?? item.Value);
                }
                // Other elements, such as those in the OPF namespace that are not meta, give no
                // property.
                return null;
            }

            public static IList<EPUB3SpineItem> GetSpine(XDocument document)
            {
                // Spine entries stay in document order, which is the reading order used later.
                return document.Root.Element(spineName).Elements(itemrefName)
                    .Select(e => EPUB3SpineItem.Parser.Parse(e)).ToList();
            }
        }
    }
}
