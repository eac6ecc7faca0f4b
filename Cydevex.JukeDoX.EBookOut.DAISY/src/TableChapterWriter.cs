/*
 * Writes a chapter that is a table. The constructor adds a table to the XHTML file, and each cell
 * becomes a table cell holding one text piece with its own audio file, span and SMIL par. The
 * first cell's par id is the target of the NCC entry.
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
	internal class TableChapterWriter : IChapterWriter
	{
		private readonly JDXChapter chapter;
		private readonly IDaisyPackage packager;
		private string Synthed { get; set; } = "";

		public TableChapterWriter(JDXChapter chapter, DaisyNcc ncc, DaisyXHtml xhtml, DaisySmil smil, IDaisyPackage package)
		{
			this.chapter = chapter;
			this.Ncc = ncc;
			this.XHtml = xhtml;
			this.Smil = smil;
			this.packager = package;
			TableId = XHtml.AddTable();
		}

		private DaisyNcc Ncc { get; }
		private DaisyXHtml XHtml { get; }
		private DaisySmil Smil { get; }
		private string TableId { get; }

		public void SaveFirst(CancellationToken token)
		{
			token.ThrowIfCancellationRequested();
			// ToArray forces the lazy SelectMany, so every row and cell is written before
			// FirstOrDefault picks the first par id. For an empty table that id is null and the
			// link ends in a bare "#".
			var firstParId=chapter.Table.Cells.SelectMany(r => CreateTableRow(r, TableId)).ToArray().FirstOrDefault();
			Ncc.AddTitleChapter(chapter.Name, Smil.FileName + "#" + firstParId);
		}

		public void Save(CancellationToken token)
		{
			token.ThrowIfCancellationRequested();
			var firstParId = chapter.Table.Cells.SelectMany(r => CreateTableRow(r, TableId)).ToArray().FirstOrDefault();
			// Table chapters are always linked at level 0, an h1 in the NCC, whatever the
			// chapter's own level.
			Ncc.AddChapter(0, chapter.Name, Smil.FileName + "#" + firstParId);
		}

		private IEnumerable<string> CreateTableRow(IList<JDXTableCell> tablerow, string table)
		{
			// The row is added when enumeration reaches it, so rows appear in order as ToArray
			// walks them.
			var tr = XHtml.AddTableRow(table);
			return tablerow.SelectMany(c => CreateTableCell(c, tr));
		}
		private IEnumerable<string> CreateTableCell(JDXTableCell cell, string tr)
		{
			var td = XHtml.AddTableData(tr);
			return CreateContents(cell, td);
		}

		private IEnumerable<string> CreateContents(JDXTableCell cell, string container)
		{
			// The cell's whole text becomes one piece with no splitting; an empty cell still gets
			// synthesized audio and a span.
			yield return CreateTextContent(cell.Text, container);
		}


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

		/// <summary>
		/// As in SectionChapterWriter: audio first, then the span, then the SMIL par whose id is
		/// returned.
		/// </summary>
		private string CreateTextContent(string text, string containerId)
		{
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
