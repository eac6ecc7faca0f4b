/*
 * Parses an OPF package file into its title, manifest, spine, navigation reference, spine URIs and
 * metadata properties, all computed once in the constructor. The nested Parser reads the package
 * structure and matches spine itemrefs to manifest items by ID. PropertyParser turns Dublin Core
 * and x-metadata entries into Property objects. The constructor order matters: the navigation
 * reference and the spine URIs are derived from the already built Manifest and Spine lists. The
 * root must hold metadata, manifest and spine elements in the OEB package namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cydevex.JukeDoX.Documents.DublinCore;
using Cydevex.JukeDoX.Documents.EBook;
using Cydevex.JukeDoX.Documents.MetaData;


namespace Cydevex.JukeDoX.Documents.DAISY3
{
    /// <summary>
    /// DAISY3のOPFをあらわしているはず
    /// </summary>
    internal class DAISY3OPFDocument
    {
        private readonly XDocument document;

        /// <summary>
        /// An exception from any step leaves no object behind, so callers get either a fully
        /// populated document or an exception.
        /// </summary>
        public DAISY3OPFDocument(string src, Uri uri)
        {
            this.Uri = uri;
            this.document = XDocument.Parse(src);
            this.Name = Parser.GetName(document);
            this.Manifest = Parser.GetManifext(document, uri);
            this.NavigationRef = Parser.GetNavigationRef(this.Manifest);
            this.Spine = Parser.GetSpine(document);
            this.MetaData = PropertyParser.GetMetaData(document);
            this.SpineRefs = Parser.GetSpineRefs(this.Spine, this.Manifest);
        }

        public Uri Uri { get; }
        public string Name { get; }
        public IList<DAISY3ManifestItem> Manifest { get; }
        public Uri NavigationRef { get; }

        public IList<DAISY3SpineItem> Spine { get; }
        public IList<Property> MetaData { get; }
        public IList<Uri> SpineRefs { get; }

        private static class Parser
        {
            private static readonly XNamespace opfNs = XNamespace.Get("http://openebook.org/namespaces/oeb-package/1.0/");
            private static readonly XNamespace dcNs = XNamespace.Get("http://purl.org/dc/elements/1.1/");
            private static readonly XName metadataName = opfNs.GetName("metadata");
            private static readonly XName dcmetadataName = opfNs.GetName("dc-metadata");
            private static readonly XName xmetadataName = opfNs.GetName("x-metadata");

            private static readonly XName manifestName = opfNs.GetName("manifest");

            private static readonly XName itemName = opfNs.GetName("item");

            private static readonly XName spineName = opfNs.GetName("spine");

            private static readonly XName itemrefName = opfNs.GetName("itemref");

            private static readonly XName name = XNamespace.None.GetName("name");
            private static readonly XName content = XNamespace.None.GetName("content");

            /// <summary>
            /// Manifest ID that marks the NCX navigation file; the manifest must contain an item
            /// with exactly this ID.
            /// </summary>
            private static readonly string ncxid = "ncx";

            public static string GetName(XDocument document)
            {
                // Both metadata and dc-metadata must exist, because the chained Element calls are
                // made on their results with no null check.
                var metadata = document.Root.Element(metadataName).Element(dcmetadataName);
                var titleName = dcNs.GetName("Title");
                {
                    // The Dublin Core element is matched case-sensitively as "Title". When it is
                    // absent, Name is null rather than an exception.
                    return metadata.Element(titleName)?.Value;
                }
            }

            public static IList<DAISY3ManifestItem> GetManifext(XDocument document, Uri uri)
            {
                // Manifest items keep document order, and each is parsed by
                // DAISY3ManifestItem.Parser with the OPF URI. ToList materialises the result, so
                // the XML is not walked again on each access.
                return document.Root.Element(manifestName).Elements(itemName).Select(e => DAISY3ManifestItem.Parser.Parse(e, uri)).ToList();
            }

            public static Uri GetNavigationRef(IList<DAISY3ManifestItem> manifest)
            {
                // First throws InvalidOperationException when no item has the ID "ncx"; if several
                // do, the earliest in manifest order wins.
                return manifest.First(e => e.ID == ncxid).Ref;
            }

            public static IList<DAISY3SpineItem> GetSpine(XDocument document)
            {
                return document.Root.Element(spineName).Elements(itemrefName).Select(e => DAISY3SpineItem.Parser.Parse(e)).ToList();
            }

            public static IList<Uri> GetSpineRefs(IList<DAISY3SpineItem> spine, IList<DAISY3ManifestItem> manifest)
            {
                // Maps each spine itemref to the first manifest item whose ID equals its IdRef,
                // keeping spine order. For example, itemrefs "s2","s1" with manifest s1→a.smil and
                // s2→b.smil give [b.smil, a.smil]. An IdRef with no matching item throws
                // InvalidOperationException. Each itemref costs a linear scan of the manifest.
                return spine.Select(s => manifest.First(m => m.ID == s.IdRef)).Select(m => m.Ref).ToList();
            }
        }

        private static class PropertyParser
        {
            private static readonly XNamespace opfNs = XNamespace.Get("http://openebook.org/namespaces/oeb-package/1.0/");
            private static readonly XNamespace dcNs = XNamespace.Get("http://purl.org/dc/elements/1.1/");
            private static readonly XName metadataName = opfNs.GetName("metadata");
            private static readonly XName dcmetadataName = opfNs.GetName("dc-metadata");
            private static readonly XName xmetadataName = opfNs.GetName("x-metadata");

            private static readonly XName name = XNamespace.None.GetName("name");
            private static readonly XName content = XNamespace.None.GetName("content");


            /// <summary>
            /// Requires both dc-metadata and x-metadata under metadata. The two child enumerations
            /// are deferred iterators, so a missing element only surfaces when ToList runs them.
            /// </summary>
            public static IList<Property> GetMetaData(XDocument document)
            {
                var metadata = document.Root.Element(metadataName);
                var dcmeta = metadata.Element(dcmetadataName);
                var opfmeta = metadata.Element(xmetadataName);

                var dcs = GetDcProperties(dcmeta);
                var opfs = GetOpfProperties(opfmeta);

                // Dublin Core properties come first, then x-metadata ones, each group in document
                // order.
                return dcs.Concat(opfs).ToList();
            }

            private static IEnumerable<Property> GetDcProperties(XElement dcmeta)
            {
                foreach(var child in dcmeta.Elements())
                {
                    var name = child.Name;
                    var value = child.Value;
                    // Builds an XName in the child's own namespace with the local name lowercased,
                    // so dc:Title and dc:title both look up "title". Children for which
                    // DublinCoreParser returns no template are dropped.
                    var template = DublinCoreParser.GetTemplate(name.Namespace + name.LocalName.ToLowerInvariant());
                    if(template != null)
                    {
                        template.Value = value;
                        yield return template;
                    }
                }
            }
            private static IEnumerable<Property> GetOpfProperties(XElement opfmeta)
            {
                foreach(var child in opfmeta.Elements())
                {
                    // x-metadata entries carry their key in the name attribute and their value in
                    // the content attribute, not in element text.
                    var name = child.GetAttributeValue(PropertyParser.name);
                    var content = child.GetAttributeValue(PropertyParser.content);
                    var template = GetOpfTemplate(name);
                    if(template != null)
                    {
                        template.Value = content;
                        yield return template;
                    }
                }
            }

            /// <summary>
            /// Matches exact, case-sensitive dtb: names and returns a new Property on every call,
            /// so a value set on one result never reaches another. Any other name, including null,
            /// falls to default and yields null, and the caller then drops the entry.
            /// </summary>
            private static Property GetOpfTemplate(string _name)
            {
                switch(_name)
                {
                    case "dtb:sourceDate":
                        return new Property(_name, PropertyType.OpfSourceDate);
                    case "dtb:sourceEdition":
                        return new Property(_name, PropertyType.OpfSourceEdition);
                    case "dtb:sourcePublisher":
                        return new Property(_name, PropertyType.OpfSourcePublisher);
                    case "dtb:sourceRights":
                        return new Property(_name, PropertyType.OpfSourceRights);
                    case "dtb:sourceTitle":
                        return new Property(_name, PropertyType.OpfSourceTitle);
                    case "dtb:multimediaType":
                        return new Property(_name, PropertyType.OpfMultimediaType);
                    case "dtb:multimediaContent":
                        return new Property(_name, PropertyType.OpfMultimediaContent);
                    case "dtb:narrator":
                        return new Property(_name, PropertyType.OpfNarrator);
                    case "dtb:producer":
                        return new Property(_name, PropertyType.OpfProducer);
                    case "dtb:producedDate":
                        return new Property(_name, PropertyType.OpfProducedDate);
                    case "dtb:revision":
                        return new Property(_name, PropertyType.OpfRevision);
                    case "dtb:revisionDate":
                        return new Property(_name, PropertyType.OpfRevisionDate);
                    case "dtb:revisionDescription":
                        return new Property(_name, PropertyType.OpfRevisionDescription);
                    case "dtb:totalTime":
                        return new Property(_name, PropertyType.OpfTotalTime);
                    case "dtb:audioFormat":
                        return new Property(_name, PropertyType.OpfAudioFormat);
                    default:
                        return null;
                }
            }
        }
    }
}
