/*
 * Converts one slide into a level-0 chapter named by its number. Each top-level shape and picture
 * on the slide becomes one Contents entry, built from its text runs and, for pictures, the cached
 * image from ImageGetter. The shapes of the notes slide are then appended as further entries in
 * the same paragraph list.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Cydevex.JukeDoX.Documents.Chapter;
using System.Collections.Generic;
using System.Linq;
using Picture = DocumentFormat.OpenXml.Presentation.Picture;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using Text = DocumentFormat.OpenXml.Drawing.Text;


namespace Cydevex.JukeDoX.Documents.PowerPoint.Chapter
{
	class SlideReader
	{
		private readonly SlidePart slidePart;
		private readonly NotesSlidePart notePart;
		private readonly int index;
		private readonly IPptxReaderSetting setting;
		private readonly IDocumentReadCacheService readcache;
		private readonly ImageGetter img;

		public SlideReader(SlidePart slidePart, int index, IPptxReaderSetting setting, IDocumentReadCacheService readcache)
		{
			this.slidePart = slidePart;
			this.notePart = slidePart.NotesSlidePart;
			this.index = index;
			this.setting = setting;
			this.readcache = readcache;
			this.img = new ImageGetter(slidePart, setting, readcache);
		}

		/// <summary>
		/// The chapter holds the slide's shapes, followed by its speaker notes.
		/// </summary>
		public IChapter Read()
		{
			var p = this.GetShapeChapter();
			foreach (var c in this.GetSlideNoteContent())
			{
				p.Paragraphs.Add(c);
			}
			return p;
		}
		private IChapter GetShapeChapter()
		{
			return new DocumentChapter()
			{
				Name = $"スライド {this.index}",
				Level = 0,
				HasParagraphs = true,
				HasTables = false,

				Paragraphs = this.GetSlideShapeContent()
			};
		}
		private Paragraphs GetSlideShapeContent()
		{
			// Only direct children of the shape tree are taken, so shapes inside groups and
			// elements such as graphic frames are not read. The order follows the shape tree: a
			// title, a picture and a body shape give three entries in that order.
			return new Paragraphs(this.slidePart.Slide.CommonSlideData.ShapeTree.Elements().Where(e => e is Shape || e is Picture).Select(this.CreateContents).ToList());
		}

		private IChapter GetNoteChapter()
		{
			return new DocumentChapter()
			{
				Name = $"スライド {this.index}",
				Level = 0,
				HasParagraphs = true,
				HasTables = false,

				Paragraphs = this.GetSlideNoteContent()
			};
		}

		private Paragraphs GetSlideNoteContent()
		{
			// A slide without notes, or a notes slide missing any link in this chain, gives an
			// empty list. Only the Shape elements of the notes are read.
			var shapes = this.notePart?.NotesSlide?.CommonSlideData?.ShapeTree?.Elements<Shape>() ?? Enumerable.Empty<Shape>();
			return new Paragraphs(shapes.Select(this.CreateContents).ToList());
		}

		/// <summary>
		/// Each shape or picture becomes one Contents entry: all its text runs, then its picture.
		/// </summary>
		private Contents CreateContents(OpenXmlElement item)
		{
			var con = new Contents();
			con.AppendText(GetText(item).ToArray());
			con.AppendImage(this.img.GetImages(item).ToArray());
			return con;
		}

		/// <summary>
		/// Each a:t run is a separate string, so a paragraph split into the runs "Hel" and "lo"
		/// passes two pieces rather than one.
		/// </summary>
		private IEnumerable<string> GetText(OpenXmlElement s)
		{
			return s.Descendants<Text>().Select(e=>e.Text);
		}



	}
}
