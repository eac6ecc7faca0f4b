using Cydevex.JukeDoX.FileList;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// Exports a loaded document as a DAISY 2.02 book, reporting progress messages as it goes.
	/// </summary>
	public interface IDaisyWriter : INotifyPropertyChanged
	{
		Progress<string> Progress { get; }

		bool IsProcessing { get; }

		Task Save(string destFolder, DocumentFile file, DaisyInfo info);

		void Cancel();
	}
}
