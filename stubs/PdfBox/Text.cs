// Stands in for PDFBox's text extraction (org.apache.pdfbox.text.PDFTextStripper and
// PDFTextStripperByArea on IKVM), built on the letters PdfPig reads from each page. Regions are
// measured from the top left of the page, as in PDFBox; PdfPig measures from the bottom left.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;

namespace org.apache.pdfbox.text
{
	public class PDFTextStripper
	{
		private bool sortByPosition;
		private int startPage = 1;
		private int endPage = int.MaxValue;
		private PDOutlineItem startBookmark;
		private PDOutlineItem endBookmark;

		/// <summary>Lines top to bottom and letters left to right, rather than in the order they are drawn.</summary>
		public void setSortByPosition(bool newSortByPosition) => this.sortByPosition = newSortByPosition;

		/// <summary>The first page to read, 1-based.</summary>
		public void setStartPage(int startPageValue) => this.startPage = startPageValue;

		/// <summary>The last page to read, 1-based.</summary>
		public void setEndPage(int endPageValue) => this.endPage = endPageValue;

		/// <summary>Reading starts at the page this bookmark leads to; null or a bookmark with no page sets no bound.</summary>
		public void setStartBookmark(PDOutlineItem startBookmarkValue) => this.startBookmark = startBookmarkValue;

		/// <summary>Reading ends with the page this bookmark leads to; null or a bookmark with no page sets no bound.</summary>
		public void setEndBookmark(PDOutlineItem endBookmarkValue) => this.endBookmark = endBookmarkValue;

		/// <summary>The text of the chosen pages, each line followed by the line separator.</summary>
		public virtual string getText(PDDocument doc)
		{
			var pages = doc.getPages();
			var startMark = this.startBookmark == null ? -1 : pages.indexOf(this.startBookmark.findDestinationPage(doc));
			var endMark = this.endBookmark == null ? -1 : pages.indexOf(this.endBookmark.findDestinationPage(doc));
			// The same bookmark as both bounds, leading to no page, selects nothing.
			if (this.startBookmark != null && this.startBookmark.Equals(this.endBookmark) && startMark < 0)
				return "";
			var first = Math.Max(this.startPage, startMark + 1);
			var last = Math.Min(this.endPage, endMark < 0 ? int.MaxValue : endMark + 1);
			var sb = new StringBuilder();
			for (int i = Math.Max(first, 1); i <= Math.Min(last, doc.getNumberOfPages()); i++)
				sb.Append(this.GetText(doc.getPage(i - 1), null));
			return sb.ToString();
		}

		/// <summary>The text of a page, or of the letters whose baseline starts inside the region.</summary>
		internal string GetText(PDPage page, java.awt.geom.Rectangle2D region)
		{
			var height = page.getMediaBox().getHeight();
			var lines = new List<List<Letter>>();
			foreach (var letter in page.Page.Letters)
			{
				if (region != null && !region.contains(letter.StartBaseLine.X, height - letter.StartBaseLine.Y))
					continue;
				var line = this.sortByPosition ? lines.Find(l => OnSameLine(l[0], letter)) : lines.LastOrDefault();
				if (line == null || !OnSameLine(line[0], letter))
					lines.Add(line = new List<Letter>());
				line.Add(letter);
			}
			if (this.sortByPosition)
				lines = lines.OrderByDescending(l => l[0].StartBaseLine.Y).Select(l => l.OrderBy(c => c.StartBaseLine.X).ToList()).ToList();

			var sb = new StringBuilder();
			foreach (var line in lines)
			{
				for (int i = 0; i < line.Count; i++)
				{
					// A gap wider than a fifth of the letter size stands for a space that is not drawn.
					if (i > 0 && line[i].StartBaseLine.X - line[i - 1].EndBaseLine.X > line[i].PointSize / 5
						&& !string.IsNullOrWhiteSpace(line[i].Value) && !string.IsNullOrWhiteSpace(line[i - 1].Value))
						sb.Append(' ');
					sb.Append(line[i].Value);
				}
				sb.Append(Environment.NewLine);
			}
			return sb.ToString();
		}

		private static bool OnSameLine(Letter a, Letter b) => Math.Abs(a.StartBaseLine.Y - b.StartBaseLine.Y) < Math.Max(a.PointSize, b.PointSize) / 2;
	}

	public class PDFTextStripperByArea : PDFTextStripper
	{
		private readonly Dictionary<string, java.awt.geom.Rectangle2D> regions = new Dictionary<string, java.awt.geom.Rectangle2D>();
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

		/// <summary>Adds a region, measured from the top left of the page.</summary>
		public void addRegion(string regionName, java.awt.geom.Rectangle2D rect) => this.regions[regionName] = rect;

		/// <summary>Reads the text of every region on the page.</summary>
		public void extractRegions(PDPage page)
		{
			foreach (var r in this.regions)
				this.texts[r.Key] = this.GetText(page, r.Value);
		}

		public string getTextForRegion(string regionName) => this.texts.TryGetValue(regionName, out var text) ? text : null;
	}
}
