/*
 * Reads an EPUB's META-INF/container.xml and returns the path of the package document it points
 * to.
 */
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB
{
    /// <summary>
    /// META-INF/container.xml。最初の rootfile の full-path が OPF の場所。
    /// </summary>
    class ContainerDocument
    {
        private static readonly XNamespace ns = XNamespace.Get("urn:oasis:names:tc:opendocument:xmlns:container");
        private readonly XDocument document;

        public ContainerDocument(string containerXml)
        {
            this.document = XDocument.Parse(containerXml);
        }

        public string GetRootFilePath()
        {
            // Only rootfile elements in the container namespace match. First() throws if there are
            // none, and the result is null when that element has no full-path attribute.
            return this.document.Descendants(ns.GetName("rootfile")).First().GetAttributeValue("full-path");
        }
    }
}
