using System.Collections.Generic;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// One XHTML content file, shared by a top-level chapter and its descendants. Every Add method
	/// appends a new element with a fresh id to the element whose id it is given (or to the body)
	/// and returns the new id.
	/// </summary>
	class DaisyXHtml
	{
		private static readonly XNamespace ns = XNamespace.Get("http://www.w3.org/1999/xhtml");
		private readonly ElementIdGenerator idgen;
		private readonly Dictionary<string, XElement> elements = new Dictionary<string, XElement>();

		public DaisyXHtml(string fileName, string title, ElementIdGenerator idgen)
		{
			FileName = fileName;
			this.idgen = idgen;
			var decla = new XDeclaration("1.0", "UTF-8", null);
			var doctype = new XDocumentType("html"
				, "-//W3C//DTD XHTML 1.0 Transitional//EN"
				, "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"
				, null);
			var meta = new XElement(ns.GetName("meta"));
			meta.SetAttributeValue("http-equiv", "Content-Type");
			meta.SetAttributeValue("content", "text/html; charset=UTF-8");
			Body = new XElement(ns.GetName("body"));
			var head = new XElement(ns.GetName("head"), meta, new XElement(ns.GetName("title"), title));
			Document = new XDocument(decla, doctype, new XElement(ns.GetName("html"), head, Body));
		}

		public string FileName { get; }
		public XDocument Document { get; }
		private XElement Body { get; }

		public string AddDiv()
		{
			return Add(Body, "div");
		}

		/// <summary>
		/// Level 0 maps to h1, clamped to h1..h6 as in the NCC.
		/// </summary>
		public string AddHeadding(int levelFrom0, string parentId)
		{
			var level = System.Math.Min(System.Math.Max(levelFrom0 + 1, 1), 6);
			return Add(elements[parentId], $"h{level}");
		}

		public string AddParagraph(string parentId)
		{
			return Add(elements[parentId], "p");
		}

		public string AddSpan(string text, string parentId)
		{
			return Add(elements[parentId], "span", text);
		}

		public string AddImage(string src, string parentId)
		{
			return Add(elements[parentId], "img", new XAttribute("src", src), new XAttribute("alt", ""));
		}

		public string AddTable()
		{
			return Add(Body, "table");
		}

		public string AddTableRow(string tableId)
		{
			return Add(elements[tableId], "tr");
		}

		public string AddTableData(string rowId)
		{
			return Add(elements[rowId], "td");
		}

		private string Add(XElement parent, string name, params object[] content)
		{
			var id = idgen.GetElementId();
			var e = new XElement(ns.GetName(name), content);
			e.SetIdAttribute(id);
			parent.Add(e);
			elements.Add(id, e);
			return id;
		}
	}
}
