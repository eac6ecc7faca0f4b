/*
 * Reads a DTBook XML content document into blocks of text, one for each element that carries an id
 * attribute, keyed by that id. Chapter readers use these keys to request the span between two
 * fragment ids. Each block is handed out at most once through the id-based getters: a returned
 * block is flagged, and later requests for it get an empty block. Element names are looked up in
 * the root element's namespace. Only text nodes are kept, and each block becomes a single
 * paragraph.
 */
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.Ruby;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
	internal class EPUB2DtBookDocument : IEPUB2ContentDocument
	{
		private readonly XDocument doc;

		public EPUB2DtBookDocument(string src, Uri uri, IEPUBReaderSetting setting)
		{
			Uri = uri;
			doc = XDocument.Parse(src);
			// The title falls back from the book's first doctitle to the head meta dc:title, then
			// to a fixed name.
			Name = Parser.GetName(doc) ?? Parser.GetMetaTitle(doc) ?? "チャプター";
			Data = Parser.Parse(doc);
		}
		public string Name { get; }
		public Uri Uri { get; }
		private DTBookTextCollection Data { get; }

		public IEnumerable<EPUB2ContentBlock> GetContent()
		{
			return Data.Select(d => d.Contents);
		}
		private static readonly XName idName = XNamespace.None.GetName("id");

		public EPUB2ContentBlock GetContent(string hash)
		{
			string id = hash.Trim('#');
			// The KeyedCollection indexer throws KeyNotFoundException for an unknown id.
			var e = Data[id];
			if (!e.IsAlreadyUsed)
			{
				e.IsAlreadyUsed = true;
				return e.Contents;
			}
			return new EPUB2ContentBlock();
		}
		/// <summary>
		/// The range runs from the from-id block inclusive to the to-id block exclusive, and a
		/// blank id leaves that side open. An unknown from-id yields nothing, while an unknown
		/// to-id runs to the end. Flags are set lazily as the result is enumerated.
		/// </summary>
		public IEnumerable<EPUB2ContentBlock> GetContentsBetween(string hashFrom, string hashTo)
		{
			string idFrom = hashFrom?.Trim('#');
			string idTo = hashTo?.Trim('#');
			IEnumerable<DTBookText> texts = Data;
			if (!string.IsNullOrWhiteSpace(idFrom))
			{
				texts = texts.SkipWhile(e => e.Id != idFrom);
			}
			if (!string.IsNullOrWhiteSpace(idTo))
			{
				texts = texts.TakeWhile(e => e.Id != idTo);
			}
			foreach (var e in texts)
			{
				if (!e.IsAlreadyUsed)
				{
					e.IsAlreadyUsed = true;
					yield return e.Contents;
				}
				else
				{
					yield return new EPUB2ContentBlock();
				}
			}
		}

		public IEnumerable<RubyInfo> GetRuby()
		{
			// DTBook documents yield no ruby annotations.
			return Enumerable.Empty<RubyInfo>();
		}

		private static class Parser
		{
			private static readonly string headName = "head";
			private static readonly string bookName = "book";
			private static readonly string metaName = "meta";
			private static readonly string doctitleName = "doctitle";

			public static string GetName(XDocument doc)
			{
				XElement bookElement = GetBookElement(doc);
				XName epubName = doc.Root.Name.Namespace.GetName(doctitleName);
				return bookElement.Descendants(epubName).FirstOrDefault()?.Value;
			}
			public static string GetMetaTitle(XDocument doc)
			{
				XElement headElement = GetHeadElement(doc);
				XName epubName = doc.Root.Name.Namespace.GetName(metaName);
				return headElement.Elements(epubName).FirstOrDefault(m => string.Equals(m.Attribute(XNamespace.None.GetName("name"))?.Value, "dc:title", StringComparison.OrdinalIgnoreCase))?.Attribute(XNamespace.None.GetName("content"))?.Value;
			}

			public static DTBookTextCollection Parse(XDocument doc)
			{
				XElement bookElement = GetBookElement(doc);
				// Adding a block whose id is already present makes the collection throw
				// ArgumentException.
				var texts = new DTBookTextCollection();
				foreach (var t in GetTexts(bookElement))
				{
					texts.Add(t);
				}
				return texts;
			}

			private static XElement GetHeadElement(XDocument doc)
			{
				XName epubName = doc.Root.Name.Namespace.GetName(headName);
				return doc.Root.Element(epubName);
			}

			private static XElement GetBookElement(XDocument doc)
			{
				XName epubName = doc.Root.Name.Namespace.GetName(bookName);
				return doc.Root.Element(epubName);
			}

			/// <summary>
			/// Each block spans from its id element to the next id element in document order,
			/// nested nodes included, so the last one runs to the end of the book; the first one
			/// starts at the top of the book.
			/// </summary>
			private static IEnumerable<DTBookText> GetTexts(XElement book)
			{
				var idElements = book.DescendantNodes().Where(n => IsTargetElement(n)).OfType<XElement>().ToArray();
				// Without any id element, the first child of book starts the only block, which has no
				// id.
				if (!idElements.Any())
				{
					idElements = new[] { book.Elements().FirstOrDefault() };
				}
				for (int i = 0; i < idElements.Length; i++)
				{
					var eFrom = idElements[i];
					int iTo = i + 1;
					XElement eTo = (iTo >= idElements.Length) ? null : idElements[iTo];
					// eTo is null for the last block, so TakeWhile never stops and the block runs
					// to the end of the book.
					var nodes = book.DescendantNodes().SkipWhile(n => i > 0 && n != eFrom).TakeWhile(n => n != eTo).ToArray();
					yield return GetText(eFrom, nodes);
				}
			}

			private static DTBookText GetText(XElement eFrom, XNode[] nodes)
			{
				// Only XText values, CDATA included, are kept. Element boundaries and images
				// vanish, so each block is one flat list of strings.
				var text = nodes.OfType<XText>().Select(t => t.Value).ToList<object>();
				return new DTBookText
				{
					Elenent = eFrom,
					Id = GetId(eFrom),
					Nodes = nodes,
					Contents = new EPUB2ContentBlock { new EPUB2ContentParagraph(text) },
				};
			}

			private static bool IsTargetElement(XNode item)
			{
				return item is XElement && (item as XElement).Attribute(idName) != null;
			}

			private static string GetId(XElement item)
			{
				return item?.Attribute(idName)?.Value;
			}
		}
	}

	internal class DTBookText
	{
		public bool IsAlreadyUsed { get; set; }
		public XElement Elenent { get; set; }
		public string Id { get; set; }
		public XNode[] Nodes { get; set; }
		public EPUB2ContentBlock Contents { get; set; }
	}
	/// <summary>
	/// Indexed by DTBookText.Id. A block with a null Id is stored but cannot be looked up by key.
	/// </summary>
	internal class DTBookTextCollection : KeyedCollection<string, DTBookText>
	{
		protected override string GetKeyForItem(DTBookText item)
		{
			return item.Id;
		}
	}
}
