using Cydevex.JukeDoX.ChapterList;
using Cydevex.Voices;
using System;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// The book being written: its NCC, content and SMIL files, audio and images. Nothing but the
	/// audio and images reaches the disk before Save.
	/// </summary>
	interface IDaisyPackage
	{
		DaisyNcc Ncc { get; }

		ITextSplitter Splitter { get; }

		DaisyXHtml AddXHtml(JDXChapter topChapter);

		DaisySmil AddSmil(JDXChapter chapter);

		AudioInfo SaveAudio(string text, string precedingText);

		string SaveResource(Uri image);

		void Save();
	}
}
