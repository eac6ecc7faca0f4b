/*
 * Defines the XNames for the Office core-properties namespace and maps each of them to an empty
 * Property of its matching PropertyType.
 */
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.MetaData
{
    /// <summary>
    /// Office の core properties (docProps/core.xml) の cp 名前空間の要素。
    /// </summary>
    public static class CoreProperty
    {
        /// <summary>
        /// Only the cp namespace is covered. Elements from other namespaces in core.xml, such as
        /// Dublin Core ones, never match these names.
        /// </summary>
        public static readonly XNamespace cp = XNamespace.Get("http://schemas.openxmlformats.org/package/2006/metadata/core-properties");

        /// <summary>
        /// XName instances are atomized, so these fields compare equal to any name built from the
        /// same namespace and local name.
        /// </summary>
        public static readonly XName category = cp.GetName("category");
        public static readonly XName contentStatus = cp.GetName("contentStatus");
        public static readonly XName keywords = cp.GetName("keywords");
        public static readonly XName lastModifiedBy = cp.GetName("lastModifiedBy");
        public static readonly XName lastPrinted = cp.GetName("lastPrinted");
        public static readonly XName revision = cp.GetName("revision");
        public static readonly XName version = cp.GetName("version");
    }

    public static class CorePropertyParser
    {
        /// <summary>
        /// cp の要素名を空のプロパティにする。知らない名前は null。
        /// </summary>
        public static Property GetTemplate(XName xname)
        {
            // Each test compares both namespace and local name. A cp:keywords element gives a
            // Property named "keywords" with type CorePropertyKeywords.
            if (xname == CoreProperty.category)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyCategory);
            }
            if (xname == CoreProperty.contentStatus)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyContentStatus);
            }
            if (xname == CoreProperty.keywords)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyKeywords);
            }
            if (xname == CoreProperty.lastModifiedBy)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyLastModifiedBy);
            }
            if (xname == CoreProperty.lastPrinted)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyLastPrinted);
            }
            if (xname == CoreProperty.revision)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyRevision);
            }
            if (xname == CoreProperty.version)
            {
                return new Property(xname.LocalName, PropertyType.CorePropertyVersion);
            }
            // Names that are not in the list return null, so callers must check the result before
            // using it.
            return null;
        }
    }
}
