using System.Threading;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// Writes one chapter into the content, SMIL and NCC files. SaveFirst writes the book's first
	/// chapter, whose NCC entry is the title.
	/// </summary>
	interface IChapterWriter
	{
		void Save(CancellationToken token);

		void SaveFirst(CancellationToken token);
	}

	static class ChapterWriter
	{
		/// <summary>
		/// A table chapter is written as a table, any other chapter as a section.
		/// </summary>
		public static IChapterWriter GetWriter(ChapterList.JDXChapter chapter, DaisyNcc ncc, DaisyXHtml xhtml, DaisySmil smil, IDaisyPackage package)
		{
			if (chapter.IsTableChapter)
			{
				return new TableChapterWriter(chapter, ncc, xhtml, smil, package);
			}
			return new SectionChapterWriter(chapter, ncc, xhtml, smil, package);
		}
	}
}
