/*
 * Collects PDF metadata as Property objects: every key of the document information dictionary,
 * followed by the Dublin Core elements in the catalog's XMP stream when that stream exists and
 * parses as XML. The XMP stream is read eagerly when Read is called, while both property sequences
 * are produced lazily and check the cancellation token per item.
 */
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.common;
using Cydevex.JukeDoX.Documents.DublinCore;
using Cydevex.JukeDoX.Documents.MetaData;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.PDF.Property
{
	class PDFPropertyReader
	{
		private static readonly XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
		private PDDocument document;
		private IPDFReaderSetting setting;
		private CancellationToken token;

		public PDFPropertyReader(PDDocument document, IPDFReaderSetting setting, CancellationToken token)
		{
			this.document = document;
			this.setting = setting;
			this.token = token;
		}

		public IEnumerable<Cydevex.JukeDoX.Documents.MetaData.Property> Read()
		{

			var info = GetInfo(document.getDocumentInformation(), token);

			var xmp = GetXMP(this.document);

			if (xmp != null)
			{
				info = info.Concat(GetDcXMP(xmp, this.token));
			}

			return info;

		}

		private static IEnumerable<Cydevex.JukeDoX.Documents.MetaData.Property> GetInfo(PDDocumentInformation info, CancellationToken token)
		{

			var keys = info.getMetadataKeys();
			foreach (var key in GetKeys(keys))
			{
				token.ThrowIfCancellationRequested();
				// A missing value becomes an empty string, so every key yields a property.
				var value = info.getPropertyStringValue(key)?.ToString() ?? "";
				yield return new Cydevex.JukeDoX.Documents.MetaData.Property(key, PropertyType.PdfInfo, value);
			}
		}

		private static IEnumerable<string> GetKeys(java.util.Set keys)
		{
			var i = keys.iterator();
			while (i.hasNext())
				yield return i.next() as string;
		}

		/// <summary>
		/// Returns null when the catalog has no metadata stream or its content is not well-formed
		/// XML; Read then yields only the information dictionary entries.
		/// </summary>
		private static XDocument GetXMP(PDDocument pdf)
		{
			var m = pdf.getDocumentCatalog().getMetadata();
			if (m == null)
				return null;
			// XMP is decoded as UTF-8, as it is written; line endings are normalised to
			// Environment.NewLine by AppendLine.
			using (var s = m.createInputStream())
			using (var sr = new java.io.InputStreamReader(s, "UTF-8"))
			using (var b = new java.io.BufferedReader(sr))
			{
				var sb = new StringBuilder();
				while (true)
				{
					var line = b.readLine();
					if (line == null)
						break;
					sb.AppendLine(line);
				}
				var stg = sb.ToString();
				try
				{
					using (var sr2 = new StringReader(stg))
						return XDocument.Load(sr2);
				}
				catch (System.Exception)
				{
					return null;
				}
			}
		}

		private static IEnumerable<Cydevex.JukeDoX.Documents.MetaData.Property> GetDcXMP(XDocument xmp, CancellationToken token)
		{
			// Matches every descendant in the Dublin Core namespace at any depth, and skips names
			// that DublinCoreParser has no template for. e.Value joins all nested text, so a
			// dc:title with two rdf:li entries "A" and "B" yields "AB".
			var dcelems = xmp.Root.Descendants().Where(e => e.Name.Namespace == dc);
			foreach (var e in dcelems)
			{
				token.ThrowIfCancellationRequested();
				var p = DublinCoreParser.GetTemplate(e.Name);
				if (p == null)
					continue;
				p.Value = e.Value;
				yield return p;
			}
		}
	}
}
