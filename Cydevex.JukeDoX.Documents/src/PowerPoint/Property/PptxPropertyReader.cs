/*
 * Reads the package's core properties part and turns each direct child element of its XML root
 * into a Property through PropertyCreator, skipping any element for which it returns null.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.MetaData;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.PowerPoint.Property
{
	class PptxPropertyReader
	{
		private static readonly XNamespace cp = XNamespace.Get("http://schemas.openxmlformats.org/package/2006/metadata/core-properties");
		private static readonly XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
		private static readonly XNamespace dcterms = XNamespace.Get("http://purl.org/dc/terms/");

		private PresentationDocument document;
		private IPptxReaderSetting setting;

		public PptxPropertyReader(PresentationDocument document, IPptxReaderSetting setting)
		{
			this.document = document;
			this.setting = setting;
		}

		/// <summary>
		/// As an iterator, none of this runs before enumeration, so the part check, the XML load
		/// and the per-element cancellation checks all happen when the caller enumerates.
		/// </summary>
		public IEnumerable<Cydevex.JukeDoX.Documents.MetaData.Property> Read(CancellationToken token)
		{
			// A package without a core-properties part gives no properties.
			if (this.document.CoreFilePropertiesPart == null)
				yield break;
			var cpxml = OpenCorePropertyXml(this.document);

			// Only direct children are visited, for example dc:title and dcterms:created; any
			// nested content is left to PropertyCreator.
			foreach (var item in cpxml.Root.Elements())
			{
				token.ThrowIfCancellationRequested();
				var x = PropertyCreator.Create(item);
				if (x != null)
					yield return x;
			}
		}
		private static XDocument OpenCorePropertyXml(PresentationDocument document)
		{
			// Read calls this only when the package has a core-properties part.
			using (var s = document.CoreFilePropertiesPart.GetStream())
				return XDocument.Load(s);
		}
	}
}
