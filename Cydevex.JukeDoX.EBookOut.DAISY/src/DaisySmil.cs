/*
 * Builds one SMIL 1.0 file in memory that pairs pieces of text with their audio clips. The
 * constructor creates the document, a head with title, dc:identifier and dc:format metadata, and a
 * body holding one main seq. Each Add appends a par to that seq. The title and identifier metas
 * start without content and receive it later through SetTitle and SetIdentifier. Elements use no
 * namespace.
 */
using System.Xml.Linq;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	class DaisySmil
	{
		private static readonly XNamespace ns = XNamespace.None;
		private readonly ElementIdGenerator idgen;

		public DaisySmil(string fileName, ElementIdGenerator idgen)
		{
			FileName = fileName;
			this.idgen = idgen;
			{
				var decla = new XDeclaration("1.0", "UTF-8", null);
				var doctype = new XDocumentType("smil"
					, "-//W3C//DTD SMIL 1.0//EN"
					, "http://www.w3.org/TR/REC-smil/SMIL10.dtd"
					, null);
				var root = new XElement(ns.GetName("smil"));
				Document = new XDocument(decla, doctype, root);
			}

			{
				Head = new XElement(ns.GetName("head"));
				Document.Root.Add(Head);
				// Kept as properties so their content can be filled in after construction; calling
				// a setter again overwrites the previous value.
				Title = CreateMetaElement("title");
				Identifier = CreateMetaElement("dc:identifier");
				Head.Add(Title);
				Head.Add(Identifier);
				Head.Add(CreateMetaElement("dc:format", "Daisy 2.02"));
			}

			{
				Body = new XElement(ns.GetName("body"));
				Document.Root.Add(Body);
				MainSeq = new XElement(ns.GetName("seq"));
				Body.Add(MainSeq);
			}

		}

		public string FileName { get; }
		public XDocument Document { get; }
		public XElement Head { get; }
		public XElement Body { get; }
		public XElement MainSeq { get; }
		private XElement Title { get; }
		private XElement Identifier { get; }

		public void SetTitle(string name)
		{
			Title.SetAttributeValue(XNamespace.None.GetName("content"), name);
		}

		public void SetIdentifier(string iden)
		{
			Identifier.SetAttributeValue(XNamespace.None.GetName("content"), iden);
		}

		/// <summary>
		/// Each call takes three ids from the shared generator, one each for the par, its text and
		/// its audio. It returns the par id, which callers use as the target of links such as
		/// smil0001.smil#id.
		/// </summary>
		public string Add(string textSource ,AudioInfo audio)
		{
			var paraid = idgen.GetElementId();
			var par = CreatePar(paraid);
			par.Add(CreateText(idgen.GetElementId(),textSource));
			par.Add(CreateAudio(idgen.GetElementId(), audio));
			MainSeq.Add(par);
			return paraid;
		}

		private XElement CreatePar(string id)
		{
			var par = new XElement(ns.GetName("par"));
			// endsync="last" makes the par end only when both its text and audio children have
			// ended.
			par.SetAttributeValue(ns.GetName("endsync"), "last");
			par.SetIdAttribute(id);
			return par;
		}

		private XElement CreateText(string elementId, string textSrc)
		{
			var xe = new XElement(ns.GetName("text"));
			xe.SetIdAttribute(elementId);
			xe.SetAttributeValue(ns.GetName("src"), textSrc);
			return xe;
		}

		private XElement CreateAudio(string elementId, AudioInfo audio)
		{
			var xe = new XElement(ns.GetName("audio"));
			xe.SetIdAttribute(elementId);
			// The clip bounds are the npt strings carried by AudioInfo.
			xe.SetAttributeValue(ns.GetName("src"), audio.RelPath);
			xe.SetAttributeValue(ns.GetName("clip-begin"), audio.NptStart);
			xe.SetAttributeValue(ns.GetName("clip-end"), audio.NptEnd);
			return xe;
		}

		private static XElement CreateMetaElement(string name)
		{
			var meta = new XElement(ns.GetName("meta"));
			meta.SetAttributeValue(XNamespace.None.GetName("name"), name);
			return meta;
		}
		private static XElement CreateMetaElement(string name,string content)
		{
			var meta = new XElement(ns.GetName("meta"));
			meta.SetAttributeValue(XNamespace.None.GetName("name"), name);
			meta.SetAttributeValue(XNamespace.None.GetName("content"), content);
			return meta;
		}
	}
}
