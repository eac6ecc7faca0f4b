/*
 * Extracts the text that belongs to one outline item. For XYZ, fit-rectangle and fit-width
 * destinations, it reads a region of the destination page that runs from the destination's top
 * coordinate down to the page bottom. Any other destination kind falls back to the text of the
 * whole destination page, selected through the bookmark range. Each extraction uses a new
 * position-sorted stripper, and any failure yields an empty string.
 */
using System;
using java.awt.geom;
using org.apache.pdfbox.text;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.common;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.destination;

namespace Cydevex.JukeDoX.Documents.PDF.Chapter
{
	internal class OutlineTextStripper
	{
		private readonly PDDocument pdf;

		public OutlineTextStripper(PDDocument pdf)
		{
			this.pdf = pdf;
		}

		public string GetText(PDOutlineItem o)
		{
			var destination = o.getDestination();

			try
			{
				// Checked in this order; a destination matching none of the three falls through to
				// the whole-page text.
				if (destination is PDPageXYZDestination)
					return OnPDPageXYZDestination(destination as PDPageXYZDestination);

				if (destination is PDPageFitRectangleDestination)
					return OnPDPageFitRectangleDestination(destination as PDPageFitRectangleDestination);

				if (destination is PDPageFitWidthDestination)
					return OnPDPageFitWidthDestination(destination as PDPageFitWidthDestination);

				return GetOutlineContent(o);
			}
			catch (Exception ex)
			{
				return "";
			}
		}

		/// <summary>
		/// With the same bookmark as start and end, the extracted range is just the destination
		/// page.
		/// </summary>
		private string GetOutlineContent(PDOutlineItem o)
		{
			var ts = GetPDFTextStripper();
			ts.setStartBookmark(o);
			ts.setEndBookmark(o);

			return ts.getText(pdf);
		}

		private string OnPDPageXYZDestination(PDPageXYZDestination xyz)
		{
			var ts = GetPDFTextStripperByArea();

			// The region name is only a key, used again by getTextForRegion.
			ts.addRegion("destination", GetRectangleBelowDestination(xyz));
			ts.extractRegions(xyz.getPage());

			return ts.getTextForRegion("destination");
		}
		/// <summary>
		/// The destination's top is measured up from the page bottom, while the region's y grows
		/// down from the page top. For a page height of 842 and a top of 700, the region starts at
		/// y = 142 with a height of 700, which covers everything below the destination.
		/// </summary>
		private Rectangle2D GetRectangleBelowDestination(PDPageXYZDestination xyz)
		{
			PDRectangle mediabox = xyz.getPage().getMediaBox();

			float x = 0;
			int top = xyz.getTop();
			float y = mediabox.getHeight() - top;
			float w = mediabox.getWidth();

			float h = xyz.getTop();

			return new Rectangle2D.Float(x, y, w, h);
		}

		private string OnPDPageFitRectangleDestination(PDPageFitRectangleDestination fitR)
		{
			var ts = GetPDFTextStripperByArea();

			ts.addRegion("destination", GetRectangleBelowDestination(fitR));
			ts.extractRegions(fitR.getPage());

			return ts.getTextForRegion("destination");
		}
		/// <summary>
		/// Uses the same below-the-top arithmetic as the XYZ case.
		/// </summary>
		private Rectangle2D GetRectangleBelowDestination(PDPageFitRectangleDestination fitR)
		{
			PDRectangle mediabox = fitR.getPage().getMediaBox();

			float x = 0;
			float y = mediabox.getHeight() - fitR.getTop();
			float w = mediabox.getWidth();
			float h = fitR.getTop();
		
			return new Rectangle2D.Float(x, y, w, h);
		}

		private string OnPDPageFitWidthDestination(PDPageFitWidthDestination fitW)
		{
			var ts = GetPDFTextStripperByArea();

			ts.addRegion("destination", GetRectangleBelowDestination(fitW));
			ts.extractRegions(fitW.getPage());

			return ts.getTextForRegion("destination");
		}
		/// <summary>
		/// Uses the same below-the-top arithmetic as the XYZ case.
		/// </summary>
		private Rectangle2D GetRectangleBelowDestination(PDPageFitWidthDestination fitW)
		{
			PDRectangle mediabox = fitW.getPage().getMediaBox();

			float x = 0;
			float y = mediabox.getHeight() - fitW.getTop();
			float w = mediabox.getWidth();
			float h = fitW.getTop();

			return new Rectangle2D.Float(x, y, w, h);
		}

		private string OnPDPageFitHeightDestination(PDPageFitHeightDestination fitH)
		{
			var ts = GetPDFTextStripperByArea();

			ts.addRegion("destination", GetRectangleBelowDestination(fitH));
			ts.extractRegions(fitH.getPage());

			return ts.getTextForRegion("destination");
		}
		/// <summary>
		/// Starts at the destination's left coordinate and keeps the full page width and height.
		/// </summary>
		private Rectangle2D GetRectangleBelowDestination(PDPageFitHeightDestination fitH)
		{
			PDRectangle mediabox = fitH.getPage().getMediaBox();

			float x = fitH.getLeft();
			float y = 0;
			float w = mediabox.getWidth();
			float h = mediabox.getHeight();

			return new Rectangle2D.Float(x, y, w, h);
		}

		private string OnPDPageFitDestination(PDPageFitDestination fit)
		{
			var ts = GetPDFTextStripperByArea();

			ts.addRegion("destination", GetRectangleBelowDestination(fit));
			ts.extractRegions(fit.getPage());

			return ts.getTextForRegion("destination");
		}
		/// <summary>
		/// Covers the whole media box.
		/// </summary>
		private Rectangle2D GetRectangleBelowDestination(PDPageFitDestination fit)
		{
			PDRectangle mediabox = fit.getPage().getMediaBox();

			float x = 0;
			float y = 0;
			float w = mediabox.getWidth();
			float h = mediabox.getHeight();

			return new Rectangle2D.Float(x, y, w, h);
		}

		/// <summary>
		/// Non-page destinations produce "".
		/// </summary>
		private string OnPDDestination(PDDestination d)
		{
			if (d is PDPageDestination)
			{
				var pd = d as PDPageDestination;

				var ts = GetPDFTextStripperByArea();

				ts.addRegion("destination", GetRectangleBelowDestination(pd));
				ts.extractRegions(pd.getPage());

				return ts.getTextForRegion("destination");
			}

			return "";
		}
		/// <summary>
		/// Covers the whole media box.
		/// </summary>
		private Rectangle2D GetRectangleBelowDestination(PDPageDestination p)
		{
			PDRectangle mediabox = p.getPage().getMediaBox();

			float x = 0;
			float y = 0;
			float w = mediabox.getWidth();
			float h = mediabox.getHeight();

			return new Rectangle2D.Float(x, y, w, h);
		}

		/// <summary>
		/// Both factories turn on position sorting so that region text and page text follow the
		/// page layout.
		/// </summary>
		private static PDFTextStripperByArea GetPDFTextStripperByArea()
		{
			var ts = new PDFTextStripperByArea();
			ts.setSortByPosition(true);

			return ts;
		}
		private static PDFTextStripper GetPDFTextStripper()
		{
			var ts = new PDFTextStripper();
			ts.setSortByPosition(true);

			return ts;
		}
	}
}
