using Reactive.Bindings;
using Cydevex.Audio;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Voices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	public class DaisyInfo
	{
		public string Title { set; get; }

		public string Description { set; get; }

		public string Creator { set; get; }

		public string Publisher { set; get; }

		public string Identifier { set; get; }

		public string Subject { set; get; }

		public string Narrator { set; get; }

		public string Generator { set; get; }

		public string Date { set; get; }

		public string Language { set; get; }
	}


	/// <summary>
	/// Runs a DAISY export on a worker thread and reports progress. Cancel acts on the export most
	/// recently started.
	/// </summary>
	public class DaisyWriter : IDaisyWriter, INotifyPropertyChanged
	{
		private readonly IVoiceService voice;
		private readonly VoiceEncoder encoder;

		public DaisyWriter(IVoiceService voice, VoiceEncoder encoder)
		{
			this.voice = voice;
			this.encoder = encoder;
		}

		/// <summary>
		/// Progress&lt;T&gt; captures the synchronization context current at construction, so
		/// reports are raised on that context.
		/// </summary>
		public Progress<string> Progress { get; } = new Progress<string>();
		private IProgress<string> IProgress => Progress;


		private CancellationTokenSource cts;

		private bool _IsProcessing;
		public bool IsProcessing
		{
			set
			{
				SetField(ref _IsProcessing, value);
			}
			get { return _IsProcessing; }
		}

		public async Task Save(string destFolder, DocumentFile file,DaisyInfo info)
		{
			IsProcessing = true;
			// A new source is created for each Save. Cancel signals only this one.
			cts = new CancellationTokenSource();
			try
			{
				// Runs on the calling thread, before the worker starts.
				file.Document.FlowDocumentSync.Save();
				await Task.Run(() =>
				{
					IProgress.Report("DAISY出力開始。");
					Directory.CreateDirectory(destFolder);
					IDaisyPackage pack = new DaisyPackage(destFolder, info, voice, encoder);
					var rootChapters = file.Document.ChapterTree.Children;
					// Each top-level chapter gets its own XHTML file, in tree order.
					for (int i = 0; i < rootChapters.Count; i++)
					{
						cts.Token.ThrowIfCancellationRequested();
						SaveTopChapters(rootChapters[i], i, pack, cts.Token);
					}
					cts.Token.ThrowIfCancellationRequested();
					pack.Save();
					IProgress.Report("DAISY出力終了。");
				});
			}
			catch (TaskCanceledException)
			{
				IProgress.Report("DAISY出力がキャンセルされました。");
			}
			catch
			{
				IProgress.Report("DAISY出力中にエラーが発生しました。");
			}
			finally
			{
				IsProcessing = false;
			}
		}

		private void SaveTopChapters(ChapterList.JDXChapter topChapter, int index, IDaisyPackage pack, CancellationToken token)
		{
			IProgress.Report($"チャプター {topChapter.Name} 出力開始。");
			// One XHTML file is shared by a top-level chapter and all its descendants. Every
			// chapter gets its own SMIL file.
			var x = pack.AddXHtml(topChapter);
			var chapters = topChapter.SelfAndDescendends().ToArray();
			for (int i = 0; i < chapters.Length; i++)
			{
				token.ThrowIfCancellationRequested();
				var chapter = chapters[i];
				var smil = pack.AddSmil(chapter);
				var cw = ChapterWriter.GetWriter(chapter, pack.Ncc, x, smil, pack);
				IProgress.Report($"チャプター {chapter.Name} 出力開始。");
				// Only the very first chapter of the book is written as the title, an h1 with
				// class "title".
				if (index == 0 && i == 0)
				{
					cw.SaveFirst(token);
					continue;
				}
				cw.Save(token);
			}
		}

		public void Cancel()
		{
			// Does nothing when no export is running or cancellation was already requested.
			if (!IsProcessing)
			{
				return;
			}
			if (cts.IsCancellationRequested)
			{
				return;
			}
			cts.Cancel();
		}

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
		{
			// Raises PropertyChanged only when the value actually changes.
			if (EqualityComparer<T>.Default.Equals(field, value)) return false;
			field = value;
			RaisePropertyChanged(name);
			return true;
		}

		protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}
	}
}
