// Stands in for PDFBox's bookmarks and destinations
// (org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline and .destination on IKVM),
// read from PdfPig's bookmark tree.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UglyToad.PdfPig.Outline;
using UglyToad.PdfPig.Outline.Destinations;
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.destination;

namespace org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline
{
	public abstract class PDOutlineNode
	{
		internal readonly PDDocument document;
		private readonly IReadOnlyList<BookmarkNode> nodes;

		internal PDOutlineNode(PDDocument document, IReadOnlyList<BookmarkNode> children)
		{
			this.document = document;
			this.nodes = children;
		}

		public bool hasChildren() => this.nodes.Count > 0;

		/// <summary>The first child, or null.</summary>
		public PDOutlineItem getFirstChild() => this.hasChildren() ? new PDOutlineItem(this.document, this.nodes, 0) : null;

		/// <summary>The children in order, as PDOutlineItem.</summary>
		public java.lang.Iterable children()
		{
			return new java.util.EnumerableSet(this.nodes.Select((c, i) => new PDOutlineItem(this.document, this.nodes, i)).ToList());
		}
	}

	public class PDDocumentOutline : PDOutlineNode
	{
		internal PDDocumentOutline(PDDocument document, IReadOnlyList<BookmarkNode> roots)
			: base(document, roots)
		{
		}
	}

	/// <summary>One bookmark; two items are equal when they stand for the same bookmark.</summary>
	public class PDOutlineItem : PDOutlineNode
	{
		private readonly IReadOnlyList<BookmarkNode> siblings;
		private readonly int index;

		internal PDOutlineItem(PDDocument document, IReadOnlyList<BookmarkNode> siblings, int index)
			: base(document, siblings[index].Children)
		{
			this.siblings = siblings;
			this.index = index;
		}

		private BookmarkNode Node => this.siblings[this.index];

		public string getTitle() => this.Node.Title;

		/// <summary>The next bookmark on the same level, or null.</summary>
		public PDOutlineItem getNextSibling() => this.index + 1 < this.siblings.Count ? new PDOutlineItem(this.document, this.siblings, this.index + 1) : null;

		/// <summary>The bookmark's place in this document, or null when it points elsewhere or nowhere.</summary>
		public PDDestination getDestination()
		{
			var d = (this.Node as DocumentBookmarkNode)?.Destination;
			if (d == null || d.PageNumber < 1 || d.PageNumber > this.document.getNumberOfPages())
				return null;
			var page = this.document.getPage(d.PageNumber - 1);
			var c = d.Coordinates;
			switch (d.Type)
			{
				case ExplicitDestinationType.XyzCoordinates:
					return new PDPageXYZDestination(page, c.Top);
				case ExplicitDestinationType.FitRectangle:
					// PDFBox's fit-rectangle destination gives left, bottom, right and top, but
					// this stub keeps only the top.
					return new PDPageFitRectangleDestination(page, c.Top);
				// PDFBox keeps a fit-bounding-box flag on its fit-width, fit-height and fit
				// destinations, so FitBH, FitBV and FitB stay apart from FitH, FitV and Fit. This
				// stub maps both forms to one class and keeps no such flag.
				case ExplicitDestinationType.FitHorizontally:
				case ExplicitDestinationType.FitBoundingBoxHorizontally:
					return new PDPageFitWidthDestination(page, c.Top);
				case ExplicitDestinationType.FitVertically:
				case ExplicitDestinationType.FitBoundingBoxVertically:
					return new PDPageFitHeightDestination(page, c.Left);
				default:
					return new PDPageFitDestination(page);
			}
		}

		/// <summary>The page the bookmark leads to in the given document, or null.</summary>
		public PDPage findDestinationPage(PDDocument doc) => doc == this.document ? (this.getDestination() as PDPageDestination)?.getPage() : null;

		public override bool Equals(object obj) => obj is PDOutlineItem o && o.Node == this.Node;

		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this.Node);
	}
}

namespace org.apache.pdfbox.pdmodel.interactive.documentnavigation.destination
{
	public abstract class PDDestination
	{
	}

	public abstract class PDPageDestination : PDDestination
	{
		private readonly PDPage page;

		internal PDPageDestination(PDPage page)
		{
			this.page = page;
		}

		public PDPage getPage() => this.page;

		/// <summary>A coordinate as an integer; -1 when the destination leaves it unset.</summary>
		internal static int ToInt(double? value) => value.HasValue ? (int)value.Value : -1;
	}

	public class PDPageXYZDestination : PDPageDestination
	{
		private readonly int top;

		internal PDPageXYZDestination(PDPage page, double? top) : base(page) => this.top = ToInt(top);

		public int getTop() => this.top;
	}

	public class PDPageFitRectangleDestination : PDPageDestination
	{
		private readonly int top;

		internal PDPageFitRectangleDestination(PDPage page, double? top) : base(page) => this.top = ToInt(top);

		public int getTop() => this.top;
	}

	public class PDPageFitWidthDestination : PDPageDestination
	{
		private readonly int top;

		internal PDPageFitWidthDestination(PDPage page, double? top) : base(page) => this.top = ToInt(top);

		public int getTop() => this.top;
	}

	public class PDPageFitHeightDestination : PDPageDestination
	{
		private readonly int left;

		internal PDPageFitHeightDestination(PDPage page, double? left) : base(page) => this.left = ToInt(left);

		public int getLeft() => this.left;
	}

	public class PDPageFitDestination : PDPageDestination
	{
		internal PDPageFitDestination(PDPage page) : base(page)
		{
		}
	}
}
