/*
 * Builds the NCC navigation document of a DAISY 2.02 book as an XHTML tree held in memory. The
 * constructor lays down the declaration, doctype, html root, head and empty body. SetMetaData then
 * adds the book's descriptive metadata, and the Add methods append one linked heading, page span
 * or group div per call. FillMetaData appends entries counted from the body, so it has to run
 * after the last Add call, as DaisyPackage.Save does; entries added later would be missed. Element
 * ids come from a generator shared with the package's other documents.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	class DaisyNcc
	{
		private readonly ElementIdGenerator idgen;

		public DaisyNcc(ElementIdGenerator idgen)
		{
			this.idgen = idgen;
			// The template must exist before Head and Body are attached to its root, so this order
			// is fixed.
			Document = CreateXHhtmlTemplate();
			Head = CreateHead();
			Body = new XElement(ns.GetName("body"));
			Document.Root.Add(Head);
			Document.Root.Add(Body);
		}

		private XDocument CreateXHhtmlTemplate()
		{
			var decla = new XDeclaration("1.0", "UTF-8", null);
			var doctype = new XDocumentType("html"
				, "-//W3C//DTD XHTML 1.0 Transitional//EN"
				, "http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"
				, null);
			var root = new XElement(ns.GetName("html"));
			return new XDocument(decla, doctype, root);
		}

		private XElement CreateHead()
		{
			var meta = new XElement(ns.GetName("meta"));
			// The http-equiv meta declares UTF-8, matching the XML declaration and the ncc:charset
			// entry added later.
			meta.SetAttributeValue(XNamespace.None.GetName("http-equiv"), "Content-Type");
			meta.SetAttributeValue(XNamespace.None.GetName("content"), "text/html; charset=UTF-8");

			return new XElement(ns.GetName("head"), meta);
		}

		public XDocument Document { get; }
		public XElement Head { get; }
		public XElement Body { get; }

		/// <summary>
		/// Called once when the package is built; the title appears both as the title element and
		/// as dc:title. Each call appends, so a second call would duplicate every entry.
		/// </summary>
		public void SetMetaData(DaisyInfo info)
		{
			Head.Add(new XElement(ns.GetName("title"), info.Title));
			Head.Add(CreateMeta("dc:creator", info.Creator));
			Head.Add(CreateMeta("dc:date", info.Date));
			Head.Add(CreateMeta("dc:description", info.Description));
			Head.Add(CreateMeta("dc:format", "Daisy 2.02"));
			Head.Add(CreateMeta("dc:identifier", info.Identifier));
			Head.Add(CreateMeta("dc:language", info.Language));
			Head.Add(CreateMeta("dc:publisher", info.Publisher));
			Head.Add(CreateMeta("dc:subject", info.Subject));
			Head.Add(CreateMeta("dc:title", info.Title));

			Head.Add(CreateMeta("ncc:charset", "UTF-8"));
			Head.Add(CreateMeta("ncc:narrator", info.Narrator));
			Head.Add(CreateMeta("ncc:producedDate", info.Date));
		}

		/// <summary>
		/// Counts are taken from whatever the body holds at the moment of the call; maxPageNormal
		/// and pageNormal receive the same count. Like SetMetaData it appends, so it should run
		/// only once.
		/// </summary>
		public void FillMetaData(string totalTime)
		{
			Head.Add(CreateMeta("ncc:depth", GetDepth()));
			Head.Add(CreateMeta("ncc:maxPageNormal", GetNormalPageCount()));
			Head.Add(CreateMeta("ncc:pageFront", GetFrontPageCount()));
			Head.Add(CreateMeta("ncc:pageNormal", GetNormalPageCount()));
			Head.Add(CreateMeta("ncc:pageSpecial", GetSpecialPageCount()));
			Head.Add(CreateMeta("ncc:prodNotes", "0"));
			Head.Add(CreateMeta("ncc:footnotes", "0"));
			Head.Add(CreateMeta("ncc:sidebars", "0"));
			Head.Add(CreateMeta("ncc:setInfo", "1 of 1"));
			Head.Add(CreateMeta("ncc:tocItems", GetTocCount()));
			Head.Add(CreateMeta("ncc:totalTime", totalTime));
		}

		private XElement CreateMeta(string name, string value)
		{
			var meta = new XElement(ns.GetName("meta"));
			meta.SetAttributeValue("name", name);
			meta.SetAttributeValue("content", value);
			return meta;
		}
		/// <summary>
		/// Returns the deepest heading level present anywhere in the body by scanning h6 down to h2
		/// and stopping at the first hit. With only h1 headings, or none at all, it returns "1".
		/// Example: a body holding h1 and h3 gives "3".
		/// </summary>
		private string GetDepth()
		{
			for (int i = 6; i > 1; i--)
			{
				var tagname = $"h{i}";
				if(Body.Descendants().Any(e=>e.Name.LocalName == tagname))
				{
					return i.ToString();
				}
			}
			return 1.ToString();
		}
		private string GetFrontPageCount()
		{
			// Counts span elements at any depth whose class is page-front; the normal and special
			// counts below work the same way with their own class.
			return Body.Descendants().Where(e => e.Name.LocalName == "span").Where(e => e.HasAttributeValue("class", "page-front")).Count().ToString();
		}
		private string GetNormalPageCount()
		{
			return Body.Descendants().Where(e => e.Name.LocalName == "span").Where(e => e.HasAttributeValue("class", "page-normal")).Count().ToString();
		}
		private string GetSpecialPageCount()
		{
			return Body.Descendants().Where(e => e.Name.LocalName == "span").Where(e => e.HasAttributeValue("class", "page-special")).Count().ToString();
		}
		/// <summary>
		/// Counts every direct child of the body, so headings, page spans and group divs all add to
		/// the total.
		/// </summary>
		private string GetTocCount()
		{
			return Body.Elements().Count().ToString();
		}

		/// <summary>
		/// Used for the book's first chapter: an h1 with class title whose link points at a SMIL
		/// par in the form file#id.
		/// </summary>
		public void AddTitleChapter(string text, string smilref)
		{
			var a = new XElement(ns.GetName("a"), text);
			a.SetHrefAttribute(smilref);
			var e = new XElement(ns.GetName("h1"), a);
			e.SetIdAttribute(idgen.GetElementId());
			e.SetClassAttribute("title");
			Body.Add(e);
		}

		/// <summary>
		/// The zero-based level becomes a heading tag clamped to h1..h6: level 2 gives h3, -3 gives
		/// h1, and 9 gives h6.
		/// </summary>
		public void AddChapter(int levelFrom0, string text, string smilref)
		{
			var level = levelFrom0 + 1;
			if (level < 1) { level = 1; }
			if (level > 6) { level = 6; }
			var tagname = $"h{level}";
			var a = new XElement(ns.GetName("a"), text);
			a.SetHrefAttribute(smilref);
			var p = new XElement(ns.GetName(tagname), a);
			p.SetIdAttribute(idgen.GetElementId());
			Body.Add(p);
		}

		/// <summary>
		/// The class given to the span decides which FillMetaData count the page adds to.
		/// </summary>
		public void AddNormalPage(string pageNumber, string smilref)
		{
			var a = new XElement(ns.GetName("a"), pageNumber);
			a.SetHrefAttribute(smilref);
			var p = new XElement(ns.GetName("span"), a);
			p.SetClassAttribute("page-normal");
			p.SetIdAttribute(idgen.GetElementId());
			Body.Add(p);
		}

		public void AddFrontPage(string text, string smilref)
		{
			var a = new XElement(ns.GetName("a"), text);
			a.SetHrefAttribute(smilref);
			var p = new XElement(ns.GetName("span"), a);
			p.SetClassAttribute("page-front");
			p.SetIdAttribute(idgen.GetElementId());
			Body.Add(p);
		}

		public void AddSpecialPage(string text, string smilref)
		{
			var a = new XElement(ns.GetName("a"), text);
			a.SetHrefAttribute(smilref);
			var p = new XElement(ns.GetName("span"), a);
			p.SetClassAttribute("page-special");
			p.SetIdAttribute(idgen.GetElementId());
			Body.Add(p);
		}

		public void AddGroup(string text, string smilref)
		{
			var a = new XElement(ns.GetName("a"), text);
			a.SetHrefAttribute(smilref);
			var p = new XElement(ns.GetName("div"), a);
			p.SetClassAttribute("group");
			p.SetIdAttribute(idgen.GetElementId());
			Body.Add(p);
		}
		/// <summary>
		/// XHTML namespace for every element; attributes stay unqualified.
		/// </summary>
		private static readonly XNamespace ns = XNamespace.Get("http://www.w3.org/1999/xhtml");
	}
}
