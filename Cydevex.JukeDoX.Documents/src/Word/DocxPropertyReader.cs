/*
 * Reads the package's core properties part as Property objects. Read loads that part's XML and
 * passes each child of its root to PropertyCreator.Create. Only the non-null results are yielded.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.MetaData;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.Word
{
    internal class DocxPropertyReader
    {
        /// <summary>
        /// These are the namespaces used in core properties XML: the package metadata namespace,
        /// Dublin Core elements and Dublin Core terms.
        /// </summary>
        private static readonly XNamespace cp =
            XNamespace.Get("http://schemas.openxmlformats.org/package/2006/metadata/core-properties");

        private static readonly XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");

        private static readonly XNamespace dcterms = XNamespace.Get("http://purl.org/dc/terms/");

        private WordprocessingDocument document;

        private IDocxReaderSetting setting;

        public DocxPropertyReader(WordprocessingDocument document, IDocxReaderSetting setting)
        {
            this.document = document;
            this.setting = setting;
        }

        public System.Collections.Generic.IEnumerable<Property> Read(CancellationToken token)
        {
            // Because this is an iterator, the XML is loaded only when enumeration starts, not
            // when Read is called. Each enumeration reloads it. A document without a core
            // properties part has none of these properties.
            if (document.CoreFilePropertiesPart == null)
            {
                yield break;
            }
            XDocument x = OpenCorePropertyXml(document);
            foreach (System.Xml.Linq.XElement e in x.Root.Elements())
            {
                // Cancellation is checked before each element is converted. A cancelled token
                // stops enumeration with OperationCanceledException.
                token.ThrowIfCancellationRequested();
                Property p = PropertyCreator.Create(e);
                // Elements for which PropertyCreator returns null are skipped.
                if (p != null)
                {
                    yield return p;
                }
            }
        }

        private static System.Xml.Linq.XDocument OpenCorePropertyXml(WordprocessingDocument document)
        {
            // XDocument.Load reads the whole stream into memory, so the part stream can be closed
            // before the document is used.
            using (Stream s = document.CoreFilePropertiesPart.GetStream())
            {
                return XDocument.Load(s);
            }
        }
    }
}
