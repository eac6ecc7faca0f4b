/*
 * Produces one chapter per slide, lazily, by passing each slide part and its 1-based position to
 * SlideReader.
 */
using DocumentFormat.OpenXml.Packaging;
using Cydevex.JukeDoX.Documents.Chapter;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.PowerPoint.Chapter
{
	class PptxChapterReader
	{
		private readonly PresentationDocument document;
		private readonly IPptxReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;

		public PptxChapterReader(PresentationDocument document, IPptxReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.document = document;
			this.setting = setting;
			this.readcache = readcache;

		}
		public IEnumerable<IChapter> Read()
		{
			// Slides are numbered from 1, so the first slide is named "スライド 1".
			foreach (var p in this.GetSlideParts().Select((sp, i) => new { SlidePart = sp, Index = i + 1 }))
			{
				var sr = new SlideReader(p.SlidePart, p.Index, this.setting, this.readcache);
				yield return sr.Read();
			}
		}
		/// <summary>
		/// Slides come in SlideIdList order, each resolved through its relationship id. Parts that
		/// are not a SlidePart are dropped before numbering, so the numbers count only resolved
		/// slides. A missing presentation part or slide list gives no slides.
		/// </summary>
		private IEnumerable<SlidePart> GetSlideParts()
		{
			var slideIds = this.document?.PresentationPart?.Presentation?.SlideIdList?.Elements<DocumentFormat.OpenXml.Presentation.SlideId>();
			if (slideIds == null)
				return Enumerable.Empty<SlidePart>();

			return slideIds.Select(i => i.RelationshipId).Select(r => this.document.PresentationPart.GetPartById(r)).OfType<SlidePart>();
		}
	}
}
