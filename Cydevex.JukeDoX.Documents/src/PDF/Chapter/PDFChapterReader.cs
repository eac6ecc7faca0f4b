/*
 * Builds a chapter tree from a loaded PDF. When outline mode is set and the document has top-level
 * bookmarks, OutlineReader walks the bookmark tree recursively, making one chapter per outline
 * item with contents from OutlineReadHelper; otherwise PageReader builds the tree.
 * DerivPDFTextStripper extracts position-sorted text, and IterableWrapper lets LINQ filter the
 * Java outline children.
 */
using java.lang;
using org.apache.pdfbox.cos;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.destination;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;
using org.apache.pdfbox.text;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Ruby;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace Cydevex.JukeDoX.Documents.PDF.Chapter
{
	internal class PDFChapterReader
	{
		private readonly PDDocument pdf;
		private readonly IPDFReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;
		private readonly PDDocumentCatalog catalog;
		private readonly PDDocumentOutline outline;
		private readonly org.apache.pdfbox.pdmodel.PDPageTree pages;
		private readonly DerivPDFTextStripper textstripper;

		public PDFChapterReader(PDDocument document, IPDFReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.pdf = document;
			this.setting = setting;
			this.readcache = readcache;
			this.catalog = this.pdf.getDocumentCatalog();
			this.outline = this.catalog.getDocumentOutline();
			this.pages = this.catalog.getPages();
			this.textstripper = new DerivPDFTextStripper();
		}
		public ChapterTree Read(CancellationToken token)
		{
			// A catalog without an outline, or an outline with no items, falls back to PageReader,
			// the same as when outline mode is off.
			if (setting.PdfOutlineMode)
			{
				var outline = this.pdf.getDocumentCatalog()?.getDocumentOutline();
				if (outline != null && outline.hasChildren())
					return new OutlineReader(this.pdf, outline, this.setting, this.readcache).Read(token);
			}

			return new PageReader(this.pdf, this.setting, this.readcache).Read(token);
		}
	}

	class OutlineReader
	{
		private PDDocument pdf;
		private PDDocumentOutline o;
		private IPDFReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		public OutlineReader(PDDocument pdf, PDDocumentOutline o, IPDFReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.pdf = pdf;
			this.o = o;
			this.setting = setting;
			this.readcache = readcache;
		}

		public ChapterTree Read(CancellationToken token)
		{
			return this.Read(this.pdf, this.o, token);
		}

		/// <summary>
		/// Every chapter is created before this returns, because the loops here and in CreateChaper
		/// consume each lazy sequence, so nothing reads the PDF afterwards. The tree is named by
		/// the document information title.
		/// </summary>
		private ChapterTree Read(PDDocument pdf, PDDocumentOutline ol, CancellationToken token)
		{
			var tree = new ChapterTree()
			{
				Name = pdf.getDocumentInformation().getTitle()
			};

			var h = new OutlineReadHelper(pdf, this.setting, this.readcache);

			//トップレベルブックマークまでにもコンテンツがある場合に備える
			tree.Children.Add(this.GetChapterBeforeFirstBookMark(ol.getFirstChild(), h));

			foreach (var item in this.GetChildrenChapter(ol, 0, h, token))
			{
				token.ThrowIfCancellationRequested();
				tree.Children.Add(item);
			}

			return tree;
		}

		/// <summary>
		/// Always returns a chapter, even when nothing comes before the first bookmark, and its
		/// Level is null, unlike bookmark chapters. Its single Contents entry is what
		/// GetFullTextOfOutline(null, f) returns after Subtract removes GetTextBelowOutline(f).
		/// </summary>
		private IChapter GetChapterBeforeFirstBookMark(PDOutlineItem f, OutlineReadHelper h)
		{

			var sc = new DocumentChapter()
			{
				Name = "前段",
				Level = null,
				HasParagraphs = true,
				HasTables = false,

			};


			var text = h.GetFullTextOfOutline(null, f);
			var btext = h.GetTextBelowOutline(f);
			var textBefore = text.Subtract(btext);
			var su = new Contents();
			su.AppendText(textBefore);

			sc.Paragraphs = new Paragraphs() { su };
			return sc;


		}

		/// <summary>
		/// Yields one chapter per child that is a PDOutlineItem and skips other node types.
		/// Together with CreateChaper it recurses through the subtree, so bookmark A with child B
		/// gives A at level 0 holding B at level 1.
		/// </summary>
		private IEnumerable<IChapter> GetChildrenChapter(PDOutlineNode ol, int level, OutlineReadHelper h, CancellationToken token)
		{
			var iw = new IterableWrapper(ol.children());
			var it = iw.OfType<PDOutlineItem>();
			foreach (var ch in it)
			{
				token.ThrowIfCancellationRequested();
				yield return this.CreateChaper(ch, h, level, token);
			}
		}

		private IChapter CreateChaper(PDOutlineItem outline, OutlineReadHelper h, int level, CancellationToken token)
		{
			var para = new Paragraphs(h.GetContents(outline));

			// Only the first line of the bookmark title, trimmed, becomes the name.
			var sc = new DocumentChapter
			{
				Name = outline.getTitle().GetFirstLine().Trim(),
				Level = level,
				HasParagraphs = true,
				HasTables = false,
				Paragraphs = para,
			};


			foreach (var item in this.GetChildrenChapter(outline, level + 1, h, token))
			{
				sc.Children.Add(item);
			}
			return sc;

		}
	}

	class DerivPDFTextStripper : PDFTextStripper
	{
		public DerivPDFTextStripper()
			: base()
		{
			// Position sorting orders text by where it sits on the page rather than by
			// content-stream order.
			this.setSortByPosition(true);
		}

		public override string getText(PDDocument doc)
		{
			var text = base.getText(doc);
			try
			{
				// Only CRLF pairs are removed; a bare LF is kept. Any exception here returns the
				// unmodified text.
				var joined = text.Replace("\r\n", "");

				// Line breaks are removed only when they make up a large share: kept if joined <
				// text × 10/17, i.e. more than about 41% of characters removed. E.g. 170 → 90 chars
				// gives 1700 > 1530, so joined is returned.
				if (text.Length * 10 > joined.Length * 17)
					return joined;
			}
			catch (System.Exception)
			{

			}
			return text;
		}
	}

	/// <summary>
	/// Adapts a Java Iterable to a non-generic IEnumerable through IKVM, so OfType can filter and
	/// cast the outline children.
	/// </summary>
	class IterableWrapper : System.Collections.IEnumerable
	{
		java.lang.Iterable i;

		public IterableWrapper(java.lang.Iterable i)
		{
			this.i = i;
		}

		public IEnumerator GetEnumerator()
		{
			return new ikvm.lang.IterableEnumerator(this.i);
		}
	}
}
