/*
 * Turns every PDF page into one flat chapter, named by its 1-based page number, that holds the
 * page's text and its images. Cancellation is checked before each page. Images are re-encoded as
 * JPEG and stored through the read cache service, which returns a Uri for each.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using org.apache.pdfbox.pdmodel;
using Cydevex.JukeDoX.Documents.Chapter;
using org.apache.pdfbox.pdmodel.graphics.image;
using org.apache.pdfbox.text;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.PDF.Chapter
{
	internal class PageReader
	{
		private PDDocument pdf;
		private IPDFReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		public PageReader(PDDocument pdf, IPDFReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.pdf = pdf;
			this.setting = setting;
			this.readcache = readcache;
		}
		public ChapterTree Read(CancellationToken token)
		{
			return this.Read(pdf, token);
		}

		private ChapterTree Read(PDDocument pdoc, CancellationToken token)
		{
			// The tree takes its name from the document information title.
			var tree = new ChapterTree() { Name = pdoc.getDocumentInformation().getTitle() };
			var pageCount = pdoc.getNumberOfPages();

			for (int i = 0; i < pageCount;i++)
			{
				// Throws OperationCanceledException between pages, so pages already added are lost
				// with the tree.
				token.ThrowIfCancellationRequested();

				var p = new DocumentChapter()
				{
					Name = GetPageName(i).GetFirstLine().Trim(),
					Level = 0,
					HasParagraphs = true,
					HasTables = false,
					Paragraphs = new Paragraphs(GetPageContents(pdoc, i).ToArray())
				};

				tree.Children.Add(p);
			}

			return tree;
		}
		private string GetPageName(int i)
		{
			// The page index is 0-based, so i = 0 gives the name for page 1.
			return $"ページ{i+1}";
		}

		/// <summary>
		/// The text stripper takes 1-based page numbers, while getPage in GetImages takes the
		/// 0-based index.
		/// </summary>
		private IEnumerable<Contents> GetPageContents(PDDocument pdoc, int pageIndex)
		{
			var ts = new DerivPDFTextStripper();
			var page = pageIndex + 1;

			ts.setSortByPosition(true);
			ts.setStartPage(page);
			ts.setEndPage(page);

			var txt = ts.getText(pdoc);

			Contents cnt = new Contents();
			cnt.AppendText(txt);
			cnt.AppendImage(GetImages(pdoc, pageIndex).ToArray());

			return new[] { cnt };
		}

		/// <summary>
		/// The sequence is lazy; GetPageContents calls ToArray so that each image is encoded only
		/// once.
		/// </summary>
		private System.Collections.Generic.IEnumerable<Uri> GetImages(PDDocument pdoc, int pageIndex)
		{
			var p = pdoc.getPage(pageIndex);
			var r = p.getResources();

			return	new IterableWrapper(r.getXObjectNames())
												.OfType<org.apache.pdfbox.cos.COSName>()
												.Select(n => GetImage(n, r))
												.Where(s => s != null);
		}

		/// <summary>
		/// Returns null for any resource that is not an image or fails to convert, and those nulls
		/// are filtered out.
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
					// Keeps ImageIO working in memory instead of creating a temporary cache file,
					// and re-encodes every image as JPEG; one that no JPEG writer takes is dropped.
					javax.imageio.ImageIO.setUseCache(false);
					if (!javax.imageio.ImageIO.write(bimage, "jpg", stream))
						return null;
					using (var istream = new MemoryStream(stream.toByteArray()))
					{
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
