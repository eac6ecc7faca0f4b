/*
 * Reads a PowerPoint file into a DocumentPackage on a thread-pool thread. The presentation is
 * opened read-only, its slides become a chapter tree named after the file, and its core document
 * properties are combined with file-system metadata. Ruby information is always empty.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.PowerPoint.Chapter;
using Cydevex.JukeDoX.Documents.PowerPoint.Property;
using Cydevex.JukeDoX.Documents.Reader;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.PowerPoint
{
	public class PptxReader : IDocumentReader
	{
		private readonly string origPath;
		private readonly IPptxReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		public PptxReader(string path, IPptxReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.origPath = path;
			this.setting = setting;
			this.readcache = readcache;
		}

		public async Task<DocumentPackage> Read(CancellationToken token)
		{
			return await Task.Run<DocumentPackage>(() =>
			{
				this.readcache.CopyFile(origPath);
				var file = new FileMetaDataReader(origPath);
				// Opened read-only and disposed when the read ends, so the file is not held open
				// after Read returns.
				using var doc = PresentationDocument.Open(origPath, false);
				var chapters = this.GetChapter(doc, file, token);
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
		/// Each slide chapter becomes a top-level child in presentation order. The token is checked
		/// before each slide is added, and all slides are read before the document is disposed.
		/// </summary>
		private ChapterTree GetChapter(PresentationDocument doc, FileMetaDataReader file, CancellationToken token)
		{
			var r = new PptxChapterReader(doc, this.setting, this.readcache);
			var newTree = new ChapterTree()
			{
				Name = file.NameWithoutExtenson,
			};
			foreach (var item in r.Read())
			{
				token.ThrowIfCancellationRequested();
				newTree.Children.Add(item);
			}
			return newTree;

		}
		/// <summary>
		/// Core properties come first, then file metadata. The core-property sequence is lazy, so
		/// the reading and its cancellation checks happen during ToList.
		/// </summary>
		private IList<MetaData.Property> GetProeprty(PresentationDocument doc, FileMetaDataReader file, CancellationToken token)
		{
			var r = new PptxPropertyReader(doc,this.setting);

			var props1 = r.Read(token);
			var props2 = file.GetProperties();

			return props1.Concat(props2).ToList();
		}
	}
}
