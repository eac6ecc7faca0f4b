/*
 * Reads the package's core file properties by loading their XML part and turning each child
 * element of its root into a Property through PropertyCreator. Elements for which PropertyCreator
 * returns null are skipped. A document with no core properties part yields nothing.
 */
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.MetaData;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace Cydevex.JukeDoX.Documents.Excel.Property
{
    internal class XlsxPropertyReader
    {
        private static readonly XNamespace cp = XNamespace.Get("http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
        private static readonly XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
        private static readonly XNamespace dcterms = XNamespace.Get("http://purl.org/dc/terms/");

        private SpreadsheetDocument document;
        private IXlsxReaderSetting setting;

        public XlsxPropertyReader(SpreadsheetDocument document, IXlsxReaderSetting setting)
        {
            this.document = document;
            this.setting = setting;
        }

        /// <summary>
        /// 読み込む
        /// </summary>
        public IEnumerable<MetaData.Property> Read(CancellationToken token)
        {
            if (document.CoreFilePropertiesPart == null)
            {
                yield break;
            }
            // The part's stream is loaded fully and closed before the elements are walked, so only
            // the in-memory XDocument is iterated.
            var doc = OpenCorePropertyXml(document);
            foreach (var element in doc.Root.Elements())
            {
                // Read is an iterator, so nothing runs and no cancellation is checked until the
                // caller enumerates; from then on the token is checked once per element.
                token.ThrowIfCancellationRequested();
                var p = PropertyCreator.Create(element);
                if (p != null)
                {
                    yield return p;
                }
            }
        }

        // コアプロパティ取得
        private static XDocument OpenCorePropertyXml(SpreadsheetDocument document)
        {
            using (var cps = document.CoreFilePropertiesPart.GetStream())
            {
                return XDocument.Load(cps);
            }
        }
    }
}
