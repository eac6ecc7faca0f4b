/*
 * Reads a PDF file into a DocumentPackage on a thread-pool thread. The file is copied through the
 * read cache and the copy is opened, while file-system metadata comes from the original path.
 * Chapters and properties are both fully built before the document is disposed, and ruby
 * information is always empty.
 */
using org.apache.pdfbox.pdmodel;
using org.apache.pdfbox.pdmodel.interactive.documentnavigation.outline;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.PDF.Chapter;
using Cydevex.JukeDoX.Documents.PDF.Property;
using Cydevex.JukeDoX.Documents.Reader;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.PDF
{
	public class PDFReader : IDocumentReader
	{
		private readonly string origPath;
		private readonly IPDFReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		public PDFReader(string path, IPDFReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.origPath = path;
			this.setting = setting;
			this.readcache = readcache;
		}

		public async Task<DocumentPackage> Read(CancellationToken token)
		{
			return await Task.Run<DocumentPackage>(() =>
				{
					var copy = this.readcache.CopyFile(origPath);
					var file = new FileMetaDataReader(origPath);
					using var doc = this.OpenPdf(copy);
					var chapters = this.GetChapter(doc, token);
					var property = this.GetProeprty(doc, file, token);
					var rubyies = Enumerable.Empty<Ruby.RubyInfo>().ToList();

					return new DocumentPackage()
					{
						ChapterTree = chapters,
						Properties = property,
						Rubies = rubyies
					};
				});
		}

		/// <summary>
		/// Both streams are closed when this returns; the returned document is disposed by the
		/// using declaration in Read.
		/// </summary>
		private PDDocument OpenPdf(string copy)
		{
			using (var fs = System.IO.File.OpenRead(copy))
			using (var ss = new ikvm.io.InputStreamWrapper(fs))
				return PDDocument.load(ss);
		}

		private ChapterTree GetChapter(PDDocument pdf, CancellationToken token)
		{
			var r = new PDFChapterReader(pdf, this.setting, this.readcache);
			return r.Read(token);
		}

		/// <summary>
		/// PDF properties come first, then file metadata. The token check here follows the eager
		/// XMP read; the info and Dublin Core sequences check the token themselves as ToList
		/// enumerates them.
		/// </summary>
		private IList<MetaData.Property> GetProeprty(PDDocument pdf, FileMetaDataReader file, CancellationToken token)
		{
			var r = new PDFPropertyReader(pdf, this.setting,token);
			var props1 = r.Read();
			token.ThrowIfCancellationRequested();
			var props2 = file.GetProperties();
			return props1.Concat(props2).ToList();
		}
	}
}
