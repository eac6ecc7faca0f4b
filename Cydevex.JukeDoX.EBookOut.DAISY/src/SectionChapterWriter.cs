/*
 * Writes a chapter whose content is paragraphs of text and images. Each non-empty paragraph
 * becomes an XHTML heading or paragraph inside the div this writer adds on construction. Its text
 * runs are split into pieces, and each piece gets its own audio file, XHTML span and SMIL par, in
 * that order. The first piece of the first paragraph is what the NCC links to. SaveFirst and Save
 * both drive this and differ only in the kind of NCC entry they add.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	class SectionChapterWriter : IChapterWriter
	{
		private readonly JDXChapter chapter;
		private readonly IDaisyPackage packager;
		/// <summary>
		/// Text already synthesized by this writer, passed to SaveAudio as the preceding text.
		/// </summary>
		private string Synthed { get; set; } = "";

		public SectionChapterWriter(JDXChapter chapter, DaisyNcc ncc, DaisyXHtml xhtml, DaisySmil smil, IDaisyPackage package)
		{
			this.chapter = chapter;
			this.Ncc = ncc;
			this.XHtml = xhtml;
			this.Smil = smil;
			this.packager = package;
			Div = XHtml.AddDiv();
		}

		private DaisyNcc Ncc { get; }
		private DaisyXHtml XHtml { get; }
		private DaisySmil Smil { get; }
		private string Div { get; }

		public void SaveFirst(CancellationToken token)
		{
			// Paragraphs with no content items are dropped. If none remain, an empty heading still
			// gets one empty text piece so the NCC entry has a par to point at.
			var paragraphs = chapter.Section.GetParagraphs().Where(p => p.Any()).ToArray();
			if (paragraphs.Length < 1)
			{
				token.ThrowIfCancellationRequested();
				var parId = AddHeadding(Enumerable.Empty<Content>());
				this.Ncc.AddTitleChapter(chapter.Name, Smil.FileName + "#" + parId);
				return;
			}
			for (int i = 0; i < paragraphs.Length; i++)
			{
				if (i == 0)
				{
					token.ThrowIfCancellationRequested();
					var paragraph = paragraphs[0];
					var parId = AddHeadding(paragraph);
					Ncc.AddTitleChapter(chapter.Name, Smil.FileName + "#" + parId);
				}
				else
				{
					token.ThrowIfCancellationRequested();
					var paragraph = paragraphs[i];
					AddParagraph(paragraph);
				}
			}
		}

		public void Save(CancellationToken token)
		{
			var paragraphs = chapter.Section.GetParagraphs().Where(p => p.Any()).ToArray();
			if (paragraphs.Length < 1)
			{
				token.ThrowIfCancellationRequested();
				var parId = AddHeadding(Enumerable.Empty<Content>());
				// A chapter without a level is linked as level 0, which is an h1 in the NCC.
				this.Ncc.AddChapter(chapter.Level ?? 0, chapter.Name, Smil.FileName + "#" + parId);
				return;
			}
			for (int i = 0; i < paragraphs.Length; i++)
			{
				if (i == 0)
				{
					token.ThrowIfCancellationRequested();
					var paragraph = paragraphs[0];
					var parId = AddHeadding(paragraph);
					this.Ncc.AddChapter(chapter.Level ?? 0, chapter.Name, Smil.FileName + "#" + parId);
				}
				else
				{
					token.ThrowIfCancellationRequested();
					var paragraph = paragraphs[i];
					AddParagraph(paragraph);
				}
			}
		}

		/// <summary>
		/// With a level, the paragraph becomes a heading of that level; otherwise it becomes a
		/// plain paragraph. ToArray forces the lazy CreateContents so every piece is written, and
		/// the first par id, or null if none, becomes the link target.
		/// </summary>
		private string AddHeadding(IEnumerable<Content> contents)
		{
			if (chapter.Level != null)
			{
				var h = XHtml.AddHeadding(chapter.Level.Value, Div);
				return CreateContents(contents, h).ToArray().FirstOrDefault();
			}
			else
			{
				var p = XHtml.AddParagraph(Div);
				return CreateContents(contents, p).ToArray().FirstOrDefault();
			}
		}
		private void AddParagraph(IEnumerable<Content> contents)
		{
			var p = XHtml.AddParagraph(Div);
			CreateContents(contents, p).ToArray();
		}

		private IEnumerable<string> CreateContents(IEnumerable<Content> contents, string container)
		{
			// When there is no text item, one empty text piece comes first, so even an image-only
			// or empty heading yields a par id.
			if (!contents.Where(c => c.ContentType == ContentType.Text).Any())
			{
				yield return CreateTextContent("", container);
			}
			foreach (var item in Switch(contents))
			{
				if (item is string)
				{
					var text = item as string;
					var texts = packager.Splitter.Split(text);
					foreach (var t in texts)
					{
						yield return CreateTextContent(t, container);
					}
				}
				else if (item is Uri)
				{
					var image = item as Uri;
					// Images produce no par id and no audio.
					CreateImageContent(image, container);
				}
			}
		}

		/// <summary>
		/// Merges consecutive text items into one string and ends a run at an image or any other
		/// content type; runs that are empty or whitespace only are dropped. Example: Text "A",
		/// Text "B", Image, Text " " yields "AB", then the image's Uri.
		/// </summary>
		public IEnumerable<object> Switch(IEnumerable<Content> contents)
		{
			var sb = new StringBuilder();
			foreach (var item in contents)
			{
				if (item.ContentType == ContentType.Text)
				{
					sb.Append(item.Text);
					continue;
				}
				if (item.ContentType == ContentType.Image)
				{
					var s = sb.ToString();
					if (!string.IsNullOrWhiteSpace(s))
					{
						yield return s;
					}
					sb.Clear();
					yield return item.Image;
					continue;
				}
				{
					var s = sb.ToString();
					if (!string.IsNullOrWhiteSpace(s))
					{
						yield return s;
					}
					sb.Clear();
				}
			}

			var s2 = sb.ToString();
			if (!string.IsNullOrWhiteSpace(s2))
			{
				yield return s2;
			}
		}

		private string CreateTextContent(string text, string containerId)
		{
			// Audio is saved before the span is added, and Synthed grows only afterwards, so it
			// holds just the text before this piece.
			var audioInfo = packager.SaveAudio(text, Synthed);
			var spanId = XHtml.AddSpan(text, containerId);
			Synthed += text;
			var src = XHtml.FileName + "#" + spanId;
			return Smil.Add(src, audioInfo);
		}

		private void CreateImageContent(Uri image, string containerId)
		{
			var info = packager.SaveResource(image);
			XHtml.AddImage(info, containerId);
		}
	}

}
