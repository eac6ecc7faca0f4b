/*
 * Builds the contents of one PDF outline item, meaning its text and images, from its destination
 * page up to the page of the next item in outline order. The next item is found depth-first: the
 * first child, otherwise the next sibling, otherwise climbing through parentCache to an ancestor's
 * next sibling. That climb only works for parents already passed through GetNextBlock, so items
 * should be processed in outline order. Page text, bookmark-range text and per-item "below" text
 * are cached for the life of the instance. Images are re-encoded as JPEG and stored through the
 * read cache service, which returns a Uri for each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.common;
using org.apache.pdfbox.pdmodel.graphics.image;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;
using org.apache.pdfbox.text;
using Cydevex.JukeDoX.Documents.Chapter;

namespace Cydevex.JukeDoX.Documents.PDF.Chapter
{
	internal class OutlineReadHelper
	{
		private readonly IPDFReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		private PDDocument pdf;

		/// <summary>
		/// Each child's parent, filled by GetNextBlock as the outline is walked, so that GetNextSibling
		/// climbs from a last child to its parent's next sibling.
		/// </summary>
		private readonly Dictionary<PDOutlineItem,PDOutlineItem> parentCache = new Dictionary<PDOutlineItem, PDOutlineItem>();
		/// <summary>
		/// Maps a 1-based page number to the text extracted from that page.
		/// </summary>
		private readonly Dictionary<int,string> pageCache = new Dictionary<int, string>();
		/// <summary>
		/// Keyed by the (from, to) bookmark pair.
		/// </summary>
		private readonly Dictionary<(PDOutlineItem, PDOutlineItem), string> fullCache = new Dictionary<(PDOutlineItem, PDOutlineItem), string>();
		/// <summary>
		/// Keyed by outline item. It holds the text below the item's destination point, as produced
		/// by OutlineTextStripper.
		/// </summary>
		private readonly Dictionary<PDOutlineItem, string> belowCache = new Dictionary<PDOutlineItem, string>();
		public OutlineReadHelper(PDDocument pdf, IPDFReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.setting = setting;
			this.readcache = readcache;
			this.pdf = pdf;
		}

		/// <summary>
		/// Returns a single Contents when c and the next item land on the same page. Otherwise it
		/// returns one Contents for the first page, one for each page in between, and one for the
		/// last page.
		/// </summary>
		public IList<Contents> GetContents(PDOutlineItem c)
		{
			PDPage fp = c.findDestinationPage(pdf);
			int pageNum = GetPageNumber(fp);

			// The returned text is discarded, but the call fills belowCache, so the later calls
			// for c are served from the cache.
			GetTextBelowOutline(c);
			PDOutlineItem next = GetNextBlock(c);

			// When there is no next item, toPage is null and GetPageNumber yields the page count.
			// The last item therefore runs to the end of the document; for example, an item on
			// page 3 of 10 covers pages 3 to 10.
			PDPage toPage = next?.findDestinationPage(pdf);
			int toNum = GetPageNumber(toPage);

			if (pageNum == toNum)
				return StripFromSamepage(c, next).ToArray();

			return StripFromMultiPage(c, pageNum, next, toNum).ToArray();
		}
		private IEnumerable<Contents> StripFromSamepage(PDOutlineItem c, PDOutlineItem next)
		{
			string allText = GetTextBelowOutline(c);
			string excepts = GetTextBelowOutline(next);

			// When next is null, excepts is empty, because GetTextBelowOutline returns "" for
			// null.
			string stripped = allText.Subtract(excepts);

			Contents cnt = new Contents();
			cnt.AppendText(stripped);
			cnt.AppendImage(GetImages(c).ToArray());

			return new[] { cnt };
		}
		private IEnumerable<Contents> StripFromMultiPage(PDOutlineItem c, int firstPagenum, PDOutlineItem next, int lastPageNum)
		{
			// For an item on page 2 with the next item on page 5, this gives page 2 from the
			// item's point down, pages 3 and 4 in full, and page 5 down to the next item.
			var ps1 = GetFirstPageContents(c);
			var ps2 = GetContentsBetweenPages(firstPagenum, lastPageNum);
			var ps3 = GetLastPageContents(next, lastPageNum);

			return ps1.Concat(ps2).Concat(ps3);
		}
		private IEnumerable<Contents> GetFirstPageContents(PDOutlineItem c)
		{
			Contents cnt = new Contents();
			cnt.AppendText(GetTextBelowOutline(c));
			cnt.AppendImage(GetImages(c).ToArray());

			return new[] { cnt };
		}
		private IEnumerable<Contents> GetContentsBetweenPages(int firstPagenum, int lastPageNum)
		{
			// Both bounds are exclusive, so adjacent pages, such as 4 and 5, produce no middle
			// entries.
			for (int i = firstPagenum + 1; i < lastPageNum; i++)
			{
				Contents cnt = new Contents();
				cnt.AppendText(GetPageContent(i));
				cnt.AppendImage(GetImages(pdf, i).ToArray());

				yield return cnt;
			}
		}
		private IEnumerable<Contents> GetLastPageContents(PDOutlineItem next, int lastPageNum)
		{
			// Without a next item, the whole last page belongs to this item.
			var lastPageText = next != null ?
									GetTextAboveOutline(next) :
									GetPageContent(lastPageNum);

			Contents cnt = new Contents();
			cnt.AppendText(lastPageText);
			// Images come from the whole last page, even when its text is cut at the next item.
			cnt.AppendImage(GetImages(pdf, lastPageNum).ToArray());

			return new[] { cnt };
		}

		/// <summary>
		/// Returns a 1-based page number, or the page count when no page is given.
		/// </summary>
		private int GetPageNumber(PDPage fp)
		{
			var pages = pdf.getPages();

			if (fp == null)
				return pages.getCount();

			return pages.indexOf(fp) + 1;
		}
		/// <summary>
		/// Records each child's parent before descending, which is what lets GetNextSibling climb
		/// back out later.
		/// </summary>
		private PDOutlineItem GetNextBlock(PDOutlineItem c)
		{
			if (c == null)
				return null;

			if (c.hasChildren())
			{
				foreach (var child in new IterableWrapper(c.children()).OfType<PDOutlineItem>())
					parentCache[child] = c;
				return c.getFirstChild();
			}

			return GetNextSibling(c);
		}
		/// <summary>
		/// Recursive climb: if c is the last child of A and A has a next sibling B, the result is
		/// B. If no recorded ancestor has a next sibling, the result is null.
		/// </summary>
		private PDOutlineItem GetNextSibling(PDOutlineItem c)
		{
			if (c == null)
				return null;

			var sibling = c.getNextSibling();
			if (sibling != null)
				return sibling;

			if (!parentCache.ContainsKey(c))
				return null;

			return GetNextSibling(parentCache[c]);
		}
		/// <summary>
		/// A failed extraction returns "" and is not cached, so the next call tries again.
		/// </summary>
		private string GetPageContent(int pagenum)
		{
			try
			{
				if (pageCache.ContainsKey(pagenum))
					return pageCache[pagenum];

				var ts = GetPDFTextStripper();
				ts.setStartPage(pagenum);
				ts.setEndPage(pagenum);

				pageCache[pagenum] = ts.getText(pdf);

				return pageCache[pagenum];
			}
			catch (Exception ex)
			{
				return "";
			}
		}

		/// <summary>
		/// Results for a null start item are not stored in fullCache.
		/// </summary>
		public string GetFullTextOfOutline(PDOutlineItem from, PDOutlineItem to)
		{
			try
			{
				if (from == null)
				{
					var ts = GetPDFTextStripper();
					ts.setStartBookmark(from);
					ts.setEndBookmark(to);

					return ts.getText(pdf);
				}

				// Cached by the start and end bookmarks together.
				if (fullCache.ContainsKey((from, to)))
					return fullCache[(from, to)];

				var _ts = GetPDFTextStripper();
				_ts.setStartBookmark(from);
				_ts.setEndBookmark(to);

				fullCache[(from, to)] = _ts.getText(pdf);
				return fullCache[(from, to)];
			}
			catch (Exception ex)
			{
				return "";
			}
		}
		/// <summary>
		/// Extracts the whole text of o's destination page through the bookmark range, then passes
		/// it to Subtract together with o's below text.
		/// </summary>
		private string GetTextAboveOutline(PDOutlineItem o)
		{
			if (o == null)
				return "";

			var textstripper = GetPDFTextStripper();
			textstripper.setStartBookmark(o);
			textstripper.setEndBookmark(o);

			var t = textstripper.getText(this.pdf);
			var except = this.GetTextBelowOutline(o);
			return t.Subtract(except);
		}
		/// <summary>
		/// Caches per item, so each destination region is extracted only once per instance.
		/// </summary>
		public string GetTextBelowOutline(PDOutlineItem o)
		{
			if (o == null)
				return "";

			if(belowCache.ContainsKey(o))
				return belowCache[o];

			belowCache[o] = new OutlineTextStripper(this.pdf).GetText(o);
			return belowCache[o];
		}

		/// <summary>
		/// Sorting by position makes the text follow the page layout rather than the order of the
		/// content stream.
		/// </summary>
		private PDFTextStripper GetPDFTextStripper()
		{
			var ts = new PDFTextStripper();
			ts.setSortByPosition(true);

			return ts;
		}

		/// <summary>
		/// Only page destinations point at a page, so any other destination kind yields no images.
		/// </summary>
		private IEnumerable<Uri> GetImages(PDOutlineItem c)
		{
			var d = c.getDestination() as org.apache.pdfbox.pdmodel.interactive.documentnavigation.destination.PDPageDestination;
			if (d == null)
				return Enumerable.Empty<Uri>();

			return GetImages(d.getPage());
		}
		private IEnumerable<Uri> GetImages(PDDocument pdf, int pageNum)
		{
			// Page numbers here are 1-based, while getPage takes a 0-based index.
			int zeroOrigin = (pageNum - 1);
			PDPage page = pdf.getPage(zeroOrigin);

			return GetImages(page);
		}
		/// <summary>
		/// The sequence is lazy; callers call ToArray so that each image is encoded and cached only
		/// once.
		/// </summary>
		private IEnumerable<Uri> GetImages(PDPage page)
		{
			var r = page.getResources();

			return new IterableWrapper(r.getXObjectNames())
											.OfType<org.apache.pdfbox.cos.COSName>()
											.Select(n => GetImage(n, r))
											.Where(s => s != null);
		}

		/// <summary>
		/// Returns null for anything that is not an image or fails to convert, and GetImages
		/// filters those nulls out.
		/// </summary>
		private Uri GetImage(org.apache.pdfbox.cos.COSName n, org.apache.pdfbox.pdmodel.PDResources r)
		{
			if (!r.isImageXObject(n))
				return null;

			try
			{
				var img = r.getXObject(n) as PDImageXObject;
				var bimage = img.getImage();

				using (var stream = new java.io.ByteArrayOutputStream())
				{
					// Keeps ImageIO working in memory instead of using a temporary cache file.
					javax.imageio.ImageIO.setUseCache(false);
					// Every image is re-encoded as JPEG, whatever its source format; one that no
					// JPEG writer takes is not written and is dropped.
					if (!javax.imageio.ImageIO.write(bimage, "jpg", stream))
						return null;
					using (var istream = new MemoryStream(stream.toByteArray()))
					{
						// The service stores the JPEG bytes and returns the Uri used in Contents.
						return this.readcache.WriteImageCache(istream);
					}
				}
			}
			catch (Exception ex)
			{
				return null;
			}
		}
	}
}
