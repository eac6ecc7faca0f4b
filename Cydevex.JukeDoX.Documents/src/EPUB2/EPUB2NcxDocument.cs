/*
 * Parses NCX text and builds the root nav points once, in the constructor. RootNavPoints holds the
 * top-level navPoint elements of navMap, each parsed with its children and with relative src
 * values resolved against the NCX Uri.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
	internal class EPUB2NcxDocument
	{
		private readonly XDocument doc;
		private readonly Uri ncxUri;

		public EPUB2NcxDocument(string t, Uri uri)
		{
			doc = XDocument.Parse(t);
			ncxUri = uri;
			RootNavPoints = NCXReader.GetTopNavPoints(doc).Select(e => EPUB2NavPoint.Parser.Parse(e, uri)).ToArray();
		}
		public EPUB2NavPoint[] RootNavPoints { get; }

		private static class NCXReader
		{
			private static readonly XNamespace ncx = XNamespace.Get("http://www.daisy.org/z3986/2005/ncx/");
			private static readonly XName navMap = ncx.GetName("navMap");
			private static readonly XName navPoint = ncx.GetName("navPoint");
			private static readonly XName pageList = ncx.GetName("pageList");
			private static readonly XName pageTarget = ncx.GetName("pageTarget");
			private static readonly XName navList = ncx.GetName("navList");
			private static readonly XName navTarget = ncx.GetName("navTarget");
			private static readonly XName content = ncx.GetName("content");

			public static IEnumerable<XElement> GetTopNavPoints(XDocument doc)
			{
				// Requires a navMap child of the root in the NCX namespace. Without one, Element
				// returns null and the Elements call throws NullReferenceException.
				return doc.Root.Element(navMap).Elements(navPoint);
			}
			public static IEnumerable<XElement> GetNavPoints(XElement e)
			{
				return e.Elements(navPoint);
			}
		}
	}
}
