using Cydevex.JukeDoX.Documents.MetaData;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DublinCore
{
    /// <summary>
    /// Dublin Core Metadata Initiative
    /// 
    /// The Dublin Core Metadata Element Set is a vocabulary of fifteen properties for use in resource description.
    ///
    /// The name "Dublin" is due to its origin at a 1995 invitational workshop 
    /// in Dublin, Ohio (in the USA); "core" because its elements are broad and 
    /// generic, usable for describing a wide range of resources. 
    /// The timing is right as Internet users increasingly require methods for 
    /// finding and identifying network resources, both for their own use and the 
    /// benefit of outside users.
    /// </summary>
    public static class DublinCore
    {
        /// <summary>
        /// The dc and dcterms namespaces differ, so dc:title and dcterms:title are different XNames
        /// and are handled by different parsers.
        /// </summary>
        public static readonly XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
        public static readonly XNamespace dcmitype = XNamespace.Get("http://purl.org/dc/dcmitype/");

        public static readonly XName title = dc.GetName("title");
        public static readonly XName creator = dc.GetName("creator");
        public static readonly XName subject = dc.GetName("subject");
        public static readonly XName description = dc.GetName("description");
        public static readonly XName publisher = dc.GetName("publisher");
        public static readonly XName contributor = dc.GetName("contributor");
        public static readonly XName date = dc.GetName("date");
        public static readonly XName type = dc.GetName("type");
        public static readonly XName format = dc.GetName("format");
        public static readonly XName identifier = dc.GetName("identifier");
        public static readonly XName source = dc.GetName("source");
        public static readonly XName language = dc.GetName("language");
        public static readonly XName relation = dc.GetName("relation");
        public static readonly XName coverage = dc.GetName("coverage");
        public static readonly XName rights = dc.GetName("rights");
        /// <summary>
        /// These two are never assigned and stay null, so comparing an XName against them matches
        /// nothing.
        /// </summary>
        public static readonly XName created;
        public static readonly XName modified;
    }

    public static class DublinCoreParser
    {
        /// <summary>
        /// Maps one of the fifteen dc elements to an empty property template named after its local
        /// name; any other name, including dcterms ones, yields null.
        /// </summary>
        public static Property GetTemplate(XName xname)
        {
            // Each check is an exact XName match, so an element in another namespace with the same
            // local name is not mapped here.
            if (xname == DublinCore.title)
            {
                return new Property(xname.LocalName, PropertyType.DcTitle);
            }
            if (xname == DublinCore.creator)
            {
                return new Property(xname.LocalName, PropertyType.DcCreator);
            }
            if (xname == DublinCore.subject)
            {
                return new Property(xname.LocalName, PropertyType.DcSubject);
            }
            if (xname == DublinCore.description)
            {
                return new Property(xname.LocalName, PropertyType.DcDescription);
            }
            if (xname == DublinCore.publisher)
            {
                return new Property(xname.LocalName, PropertyType.DcPublisher);
            }
            if (xname == DublinCore.contributor)
            {
                return new Property(xname.LocalName, PropertyType.DcContributor);
            }
            if (xname == DublinCore.date)
            {
                return new Property(xname.LocalName, PropertyType.DsDate);
            }
            if (xname == DublinCore.type)
            {
                return new Property(xname.LocalName, PropertyType.DcType);
            }
            if (xname == DublinCore.format)
            {
                return new Property(xname.LocalName, PropertyType.DcFormat);
            }
            if (xname == DublinCore.identifier)
            {
                return new Property(xname.LocalName, PropertyType.DcIdentifier);
            }
            if (xname == DublinCore.source)
            {
                return new Property(xname.LocalName, PropertyType.DcSource);
            }
            if (xname == DublinCore.language)
            {
                return new Property(xname.LocalName, PropertyType.DcLanguage);
            }
            if (xname == DublinCore.relation)
            {
                return new Property(xname.LocalName, PropertyType.DcRelation);
            }
            if (xname == DublinCore.coverage)
            {
                return new Property(xname.LocalName, PropertyType.DcCoverage);
            }
            if (xname == DublinCore.rights)
            {
                return new Property(xname.LocalName, PropertyType.DcRights);
            }
            // Null means the element is not a dc element and the caller should skip it.
            return null;
        }
    }
}
