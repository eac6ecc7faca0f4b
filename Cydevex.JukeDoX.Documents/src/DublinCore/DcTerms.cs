/*
 * Declares XName constants for the DCMI Terms vocabulary and maps element names to Property
 * templates. DcTermsParser recognizes only created and modified. Every other name gives null,
 * including Dublin Core element names from the separate elements namespace. The mapping reads no
 * element value; it looks only at the name.
 */
using Cydevex.JukeDoX.Documents.MetaData;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DublinCore
{
    /// <summary>
    /// DCMI Metadata Terms
    /// http://www.dublincore.org/documents/dcmi-terms/
    /// 
    /// The full set of metadata terms from the Dublin Core Metadata Initative
    /// </summary>
    public static class DcTerms
    {
        /// <summary>
        /// Every name below is built in this namespace, so each differs from a same-named Dublin
        /// Core element such as title in the elements namespace.
        /// </summary>
        public static readonly XNamespace dcterms = XNamespace.Get("http://purl.org/dc/terms/");

        /// <summary>
        /// XName instances are atomized: GetName with the same namespace and local name returns the
        /// same object, so == comparisons against these fields match names read from parsed XML.
        /// </summary>
        public static readonly XName contributor = dcterms.GetName("contributor");
        public static readonly XName creator = dcterms.GetName("creator");
        public static readonly XName coverage = dcterms.GetName("coverage");
        public static readonly XName spatial = dcterms.GetName("spatial");
        public static readonly XName temporal = dcterms.GetName("temporal");
        public static readonly XName date = dcterms.GetName("date");
        public static readonly XName available = dcterms.GetName("available");
        public static readonly XName created = dcterms.GetName("created");
        public static readonly XName dateAccepted = dcterms.GetName("dateAccepted");
        public static readonly XName dateCopyrighted = dcterms.GetName("dateCopyrighted");
        public static readonly XName dateSubmitted = dcterms.GetName("dateSubmitted");
        public static readonly XName issued = dcterms.GetName("issued");
        public static readonly XName modified = dcterms.GetName("modified");
        public static readonly XName valid = dcterms.GetName("valid");
        public static readonly XName description = dcterms.GetName("description");
        public static readonly XName @abstract = dcterms.GetName("abstract");
        public static readonly XName tableOfContents = dcterms.GetName("tableOfContents");
        public static readonly XName format = dcterms.GetName("format");
        public static readonly XName extent = dcterms.GetName("extent");
        public static readonly XName medium = dcterms.GetName("medium");
        public static readonly XName identifier = dcterms.GetName("identifier");
        public static readonly XName bibliographicCitation = dcterms.GetName("bibliographicCitation");
        public static readonly XName language = dcterms.GetName("language");
        public static readonly XName publisher = dcterms.GetName("publisher");
        public static readonly XName relation = dcterms.GetName("relation");
        public static readonly XName source = dcterms.GetName("source");
        public static readonly XName conformsTo = dcterms.GetName("conformsTo");
        public static readonly XName hasFormat = dcterms.GetName("hasFormat");
        public static readonly XName hasPart = dcterms.GetName("hasPart");
        public static readonly XName hasVersion = dcterms.GetName("hasVersion");
        public static readonly XName isFormatOf = dcterms.GetName("isFormatOf");
        public static readonly XName isPartOf = dcterms.GetName("isPartOf");
        public static readonly XName isReferencedBy = dcterms.GetName("isReferencedBy");
        public static readonly XName isReplacedBy = dcterms.GetName("isReplacedBy");
        public static readonly XName isRequiredBy = dcterms.GetName("isRequiredBy");
        public static readonly XName isVersionOf = dcterms.GetName("isVersionOf");
        public static readonly XName references = dcterms.GetName("references");
        public static readonly XName replaces = dcterms.GetName("replaces");
        public static readonly XName requires = dcterms.GetName("requires");
        public static readonly XName rights = dcterms.GetName("rights");
        public static readonly XName accessRights = dcterms.GetName("accessRights");
        public static readonly XName license = dcterms.GetName("license");
        public static readonly XName subject = dcterms.GetName("subject");
        public static readonly XName title = dcterms.GetName("title");
        public static readonly XName alternative = dcterms.GetName("alternative");
        public static readonly XName type = dcterms.GetName("type");
        public static readonly XName audience = dcterms.GetName("audience");
        public static readonly XName educationLevel = dcterms.GetName("educationLevel");
        public static readonly XName mediator = dcterms.GetName("mediator");
        public static readonly XName accrualMethod = dcterms.GetName("accrualMethod");
        public static readonly XName accrualPeriodicity = dcterms.GetName("accrualPeriodicity");
        public static readonly XName accrualPolicy = dcterms.GetName("accrualPolicy");
        public static readonly XName instructionalMethod = dcterms.GetName("instructionalMethod");
        public static readonly XName provenance = dcterms.GetName("provenance");
        public static readonly XName rightsHolder = dcterms.GetName("rightsHolder");
    }

    /// <summary>
    /// Turns an element name into a Property template carrying its local name and a type, without
    /// reading any element value.
    /// </summary>
    public static class DcTermsParser
    {
        /// <summary>
        /// Compares against created and modified in the terms namespace. The created name in this
        /// namespace yields a Property named "created" with the created type, while a date name in
        /// the Dublin Core elements namespace yields null because the namespace differs.
        /// </summary>
        public static Property GetTemplate(XName xname)
        {
            if (xname == DcTerms.created)
            {
                // The local name is stored, not the prefixed form, so any prefix bound to this
                // namespace gives "created".
                return new Property(xname.LocalName, PropertyType.DcTermsCreated);
            }
            if (xname == DcTerms.modified)
            {
                return new Property(xname.LocalName, PropertyType.DcTermsMpdified);
            }
            // Any other terms name falls through to null, including issued and dateCopyrighted.
            return null;
        }
    }
}
