namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// One saved audio clip: its path relative to the book folder and its clip-begin and clip-end
	/// values in SMIL's npt form, such as "npt=1.250s".
	/// </summary>
	class AudioInfo
	{
		public AudioInfo(string relPath, string nptStart, string nptEnd)
		{
			RelPath = relPath;
			NptStart = nptStart;
			NptEnd = nptEnd;
		}

		public string RelPath { get; }

		public string NptStart { get; }

		public string NptEnd { get; }
	}
}
