using System.Threading;
using org.apache.pdfbox.pdmodel;
using Cydevex.JukeDoX.Documents.Chapter;
using org.apache.pdfbox.text;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;

namespace Cydevex.JukeDoX.Documents.PDF.Chapter
{
	/// <summary>
	/// Chooses how a PDF is split into chapters: by bookmarks or page by page.
	/// </summary>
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
			// Bookmark splitting is used only when the setting is on and the outline has at least
			// one item. An empty or missing outline falls back to one chapter per page.
			if (setting.PdfOutlineMode)
			{
				var outline = this.pdf.getDocumentCatalog()?.getDocumentOutline();
				if (outline != null && outline.hasChildren())
					return new OutlineReader(this.pdf, outline, this.setting, this.readcache).Read(token);
			}

			return new PageReader(this.pdf, this.setting, this.readcache).Read(token);
		}
	}
}
