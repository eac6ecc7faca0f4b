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
	class PDFChapterReader
	{
		private org.apache.pdfbox.pdmodel.PDDocument pdf;
		private IPDFReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		public PDFChapterReader(org.apache.pdfbox.pdmodel.PDDocument pdf, IPDFReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.pdf = pdf;
			this.setting = setting;
			this.readcache = readcache;
		}

		/// <summary>
		/// Uses bookmarks when present, but falls back to per-page chapters if the outline produced
		/// nothing useful.
		/// </summary>
		public ChapterTree Read(CancellationToken token)
		{
			var o = this.pdf.getDocumentCatalog().getDocumentOutline();
			if (o == null)
				return this.Read2(token);
			var r = new OutlineReader(this.pdf, o, this.setting, this.readcache);
			var t = r.Read(token);
			var n = this.IsNudeText(t.Children.FirstOrDefault());
			if (n)
				return this.Read2(token);
			return t;
		}

		/// <summary>
		/// True when there is no first chapter, or it holds exactly one paragraph with non-null
		/// text. The first child is always the preamble chapter, so an outline with no text before
		/// its first bookmark usually triggers the fallback.
		/// </summary>
		private bool IsNudeText(IChapter firstchild)
		{
			if (firstchild == null)
				return true;
			if (firstchild.Paragraphs.Count != 1)
				return false;
			var c = firstchild.Paragraphs[0];
			if (c.Text == null)
				return false;
			return true;
		}

		public ChapterTree Read2(CancellationToken token)
		{
			var tcw = new DerivPDFTextStripper();
			var t = tcw.getText(this.pdf);
			token.ThrowIfCancellationRequested();
			// Form-feed characters separate pages in the stripper output, so each element is one
			// page; "Name" is the page number starting at 1.
			var by = t.Split('\x0C');
			return new ChapterTree()
			{
				Name = this.pdf.getDocumentInformation().getTitle(),
				Children =
					new ChapterCollection(by.Select((s, num) => new DocumentChapter()
					{
						Name = (num + 1).ToString(),
						Level = 0,
						HasParagraphs = true,
						HasTables = false,
						Paragraphs = new Paragraphs(new Contents().AppendText(s))
					})),

			};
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
			var btext2 = text.Subtract(btext);
			var su = new Contents();
			su.AppendText(btext2);

			sc.Paragraphs = new Paragraphs() { su };
			return sc;


		}

		private IEnumerable<IChapter> GetChildrenChapter(PDOutlineNode ol, int level, OutlineReadHelper h, CancellationToken token)
		{
			// Only PDOutlineItem children are taken; recursion depth follows the bookmark nesting,
			// with Level = depth starting at 0.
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
			// Sorting by position orders text by layout instead of content-stream order.
			this.setSortByPosition(true);
		}

		public override string getText(PDDocument doc)
		{
			var p = base.getText(doc);
			try
			{
				var p2 = p.Replace("\r\n", "");

				// Line breaks are removed only when they make up a large share: kept if p2 < p ×
				// 10/17, i.e. more than about 41% of characters removed. E.g. 170 → 90 chars gives
				// 1700 > 1530, so p2 is returned.
				if (p.Length * 10 > p2.Length * 17)
					return p2;
			}
			catch (System.Exception)
			{

			}
			return p;
		}
	}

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
