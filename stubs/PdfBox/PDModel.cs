// Stands in for PDFBox's document model (org.apache.pdfbox.cos and org.apache.pdfbox.pdmodel on
// IKVM): a loaded document, its catalog, information dictionary, page tree, pages, their media
// boxes and image resources, and the XMP metadata stream. The parsing is PdfPig's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Tokens;
using org.apache.pdfbox.pdmodel.common;
using org.apache.pdfbox.pdmodel.graphics.image;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;

namespace org.apache.pdfbox.cos
{
	public class COSName
	{
		internal readonly string name;

		internal COSName(string name)
		{
			this.name = name;
		}

		public override bool Equals(object obj) => obj is COSName n && n.name == this.name;

		public override int GetHashCode() => this.name.GetHashCode();
	}
}

namespace org.apache.pdfbox.pdmodel
{
	public class PDDocument : IDisposable
	{
		internal readonly PdfDocument document;
		private readonly Dictionary<int, PDPage> pages = new Dictionary<int, PDPage>();

		private PDDocument(PdfDocument document)
		{
			this.document = document;
		}

		/// <summary>Reads the whole stream; the stream may be closed afterwards.</summary>
		public static PDDocument load(java.io.InputStream input)
		{
			var bytes = new MemoryStream();
			input.stream.CopyTo(bytes);
			return new PDDocument(PdfDocument.Open(bytes.ToArray()));
		}

		public PDDocumentCatalog getDocumentCatalog() => new PDDocumentCatalog(this);

		public PDDocumentInformation getDocumentInformation() => new PDDocumentInformation(this.document.Information);

		public int getNumberOfPages() => this.document.NumberOfPages;

		/// <summary>The page at a 0-based index; the same object each time.</summary>
		public PDPage getPage(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= this.getNumberOfPages())
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			if (!this.pages.TryGetValue(pageIndex, out var page))
				this.pages[pageIndex] = page = new PDPage(this, pageIndex);
			return page;
		}

		public PDPageTree getPages() => new PDPageTree(this);

		/// <summary>Closes the document; the PDF reader disposes it as it does the Java streams.</summary>
		public void Dispose()
		{
			this.document.Dispose();
		}
	}

	public class PDDocumentCatalog
	{
		private readonly PDDocument document;

		internal PDDocumentCatalog(PDDocument document)
		{
			this.document = document;
		}

		/// <summary>The bookmarks, or null when the document has none.</summary>
		public PDDocumentOutline getDocumentOutline()
		{
			if (!this.document.document.TryGetBookmarks(out var bookmarks))
				return null;
			return new PDDocumentOutline(this.document, bookmarks.Roots);
		}

		public PDPageTree getPages() => new PDPageTree(this.document);

		/// <summary>The XMP metadata stream, or null when there is none.</summary>
		public PDMetadata getMetadata()
		{
			if (!this.document.document.TryGetXmpMetadata(out var xmp))
				return null;
			return new PDMetadata(xmp.GetXmlBytes().ToArray());
		}
	}

	public class PDDocumentInformation
	{
		private readonly DocumentInformation information;

		internal PDDocumentInformation(DocumentInformation information)
		{
			this.information = information;
		}

		public string getTitle() => this.information.Title;

		/// <summary>The keys of the information dictionary, as strings.</summary>
		public java.util.Set getMetadataKeys()
		{
			var keys = this.information.DocumentInformationDictionary?.Data.Keys ?? Enumerable.Empty<string>();
			return new java.util.EnumerableSet(keys.ToList());
		}

		/// <summary>The value of a key when it is a string, else null.</summary>
		public object getPropertyStringValue(string propertyKey)
		{
			IToken value = null;
			this.information.DocumentInformationDictionary?.Data.TryGetValue(propertyKey, out value);
			return (value as StringToken)?.Data ?? (value as HexToken)?.Data;
		}
	}

	public class PDPageTree
	{
		private readonly PDDocument document;

		internal PDPageTree(PDDocument document)
		{
			this.document = document;
		}

		public int getCount() => this.document.getNumberOfPages();

		/// <summary>The 0-based index of a page of this document, or -1.</summary>
		public int indexOf(PDPage page) => page != null && page.document == this.document ? page.index : -1;
	}

	public class PDPage
	{
		internal readonly PDDocument document;
		internal readonly int index;
		private Page page;

		internal PDPage(PDDocument document, int index)
		{
			this.document = document;
			this.index = index;
		}

		/// <summary>PdfPig's page, parsed when first needed.</summary>
		internal Page Page => this.page ?? (this.page = this.document.document.GetPage(this.index + 1));

		public PDResources getResources() => new PDResources(this.Page);

		public PDRectangle getMediaBox() => new PDRectangle(this.Page.MediaBox.Bounds);
	}

	/// <summary>
	/// The image XObjects of a page. PdfPig lists a page's images without their resource names, so
	/// each is named by its place in that list.
	/// </summary>
	public class PDResources
	{
		private readonly Dictionary<cos.COSName, IPdfImage> images = new Dictionary<cos.COSName, IPdfImage>();

		internal PDResources(Page page)
		{
			foreach (var image in page.GetImages().Where(i => !i.IsInlineImage))
				this.images[new cos.COSName("Im" + (this.images.Count + 1))] = image;
		}

		public java.lang.Iterable getXObjectNames() => new java.util.EnumerableSet(this.images.Keys.ToList());

		public bool isImageXObject(cos.COSName name) => this.images.ContainsKey(name);

		public graphics.PDXObject getXObject(cos.COSName name) => this.images.TryGetValue(name, out var image) ? new PDImageXObject(image) : null;
	}
}

namespace org.apache.pdfbox.pdmodel.common
{
	public class PDRectangle
	{
		private readonly UglyToad.PdfPig.Core.PdfRectangle bounds;

		internal PDRectangle(UglyToad.PdfPig.Core.PdfRectangle bounds)
		{
			this.bounds = bounds;
		}

		public float getWidth() => (float)this.bounds.Width;

		public float getHeight() => (float)this.bounds.Height;
	}

	public class PDMetadata
	{
		private readonly byte[] xml;

		internal PDMetadata(byte[] xml)
		{
			this.xml = xml;
		}

		public java.io.InputStream createInputStream() => new ikvm.io.InputStreamWrapper(new MemoryStream(this.xml));
	}
}

namespace org.apache.pdfbox.pdmodel.graphics
{
	public abstract class PDXObject
	{
	}
}

namespace org.apache.pdfbox.pdmodel.graphics.image
{
	public class PDImageXObject : PDXObject
	{
		private readonly IPdfImage image;

		internal PDImageXObject(IPdfImage image)
		{
			this.image = image;
		}

		public java.awt.image.BufferedImage getImage() => new java.awt.image.BufferedImage(this.image);
	}
}
