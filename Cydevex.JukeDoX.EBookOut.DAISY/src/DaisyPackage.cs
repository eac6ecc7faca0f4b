/*
 * Drives export of a document to a DAISY 2.02 book folder. DaisyWriter.Save runs the work on a
 * background task: it creates a DaisyPackage and walks the chapter tree. For each chapter it hands
 * a chapter writer the package's NCC, the top chapter's XHTML and a fresh SMIL; the writer
 * synthesizes speech through the package and fills those documents. The package keeps every
 * document in memory until its own Save writes them out, while audio and images go to the folder
 * as they arrive. A CancellationTokenSource created per run lets Cancel stop the export between
 * chapters or pieces.
 */
using Reactive.Bindings;
using Cydevex.Audio;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Voices;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.EBookOut.DAISY
{
	/// <summary>
	/// Metadata entered for the book; DaisyNcc copies these strings into its head, with Date
	/// serving both dc:date and ncc:producedDate.
	/// </summary>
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
		/// Progress&lt;T&gt; posts each report through the synchronization context captured when it
		/// was created, so handlers receive messages on that context.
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

		/// <summary>
		/// The document is synced on the calling thread before the background task starts.
		/// Cancellation and any other exception are caught and turned into progress messages, so
		/// callers never see them thrown; IsProcessing is reset in every case.
		/// </summary>
		public async Task Save(string destFolder, DocumentFile file,DaisyInfo info)
		{
			IsProcessing = true;
			cts = new CancellationTokenSource();
			try
			{
				file.Document.FlowDocumentSync.Save();
				await Task.Run(() =>
				{
					IProgress.Report("DAISY出力開始。");
					Directory.CreateDirectory(destFolder);
					// A new package per run, so counters, ids and total time start fresh.
					IDaisyPackage pack = new DaisyPackage(destFolder, info, voice, encoder);
					var rootChapters = file.Document.ChapterTree.Children;
					for (int i = 0; i < rootChapters.Count; i++)
					{
						cts.Token.ThrowIfCancellationRequested();
						SaveTopChapters(rootChapters[i], i, pack, cts.Token);
					}
					cts.Token.ThrowIfCancellationRequested();
					// Written only after every chapter: a cancel before this point leaves the
					// audio and images already saved, but no ncc, smil or html files.
					pack.Save();
					IProgress.Report("DAISY出力終了。");
				});
			}
			catch (OperationCanceledException)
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

		/// <summary>
		/// One XHTML file per top-level chapter holds the text of that chapter and all its
		/// descendants, while each of those chapters gets its own SMIL file.
		/// </summary>
		private void SaveTopChapters(ChapterList.JDXChapter topChapter, int index, IDaisyPackage pack, CancellationToken token)
		{
			IProgress.Report($"チャプター {topChapter.Name} 出力開始。");
			var x = pack.AddXHtml(topChapter);
			var chapters = topChapter.SelfAndDescendends().ToArray();
			for (int i = 0; i < chapters.Length; i++)
			{
				token.ThrowIfCancellationRequested();
				var chapter = chapters[i];
				var smil = pack.AddSmil(chapter);
				var cw = ChapterWriter.GetWriter(chapter, pack.Ncc, x, smil, pack);
				IProgress.Report($"チャプター {chapter.Name} 出力開始。");
				// Only the very first chapter of the book, the top chapter at index 0, goes
				// through SaveFirst, which links it in the NCC as the title heading.
				if (index == 0 && i == 0)
				{
					cw.SaveFirst(token);
					continue;
				}
				cw.Save(token);
			}
		}

		/// <summary>
		/// Does nothing when no run is active, which also covers cts still being null before the
		/// first Save; a repeated request is ignored.
		/// </summary>
		public void Cancel()
		{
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
		/// <summary>
		/// Raises PropertyChanged only when the value actually changes; the property name comes
		/// from the caller.
		/// </summary>
		protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
		{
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

	/// <summary>
	/// Collects the book in memory and writes it on Save. Audio is saved at once, one file per
	/// text piece, each clip running from 0 to the length of its speech; the NCC's total time is
	/// the sum of those lengths.
	/// </summary>
	class DaisyPackage : IDaisyPackage
	{
		/// <summary>
		/// The voice service's buffers are 22050 Hz, 16-bit, mono.
		/// </summary>
		private const int BytesPerSecond = 22050 * 2;

		private readonly string destFolder;
		private readonly DaisyInfo info;
		private readonly IVoiceService voice;
		private readonly VoiceEncoder encoder;
		/// <summary>
		/// One generator shared by the NCC, every SMIL and every XHTML file, so ids are drawn from
		/// one sequence across the whole book.
		/// </summary>
		private readonly ElementIdGenerator idgen = new ElementIdGenerator();
		private readonly List<DaisyXHtml> xhtmls = new List<DaisyXHtml>();
		private readonly List<DaisySmil> smils = new List<DaisySmil>();
		private int audioCount;
		private int resourceCount;
		private TimeSpan totalTime = TimeSpan.Zero;

		public DaisyPackage(string destFolder, DaisyInfo info, IVoiceService voice, VoiceEncoder encoder)
		{
			this.destFolder = destFolder;
			this.info = info;
			this.voice = voice;
			this.encoder = encoder;
			Ncc = new DaisyNcc(idgen);
			Ncc.SetMetaData(info);
		}

		public DaisyNcc Ncc { get; }

		public Cydevex.Voices.ITextSplitter Splitter => voice.Splitter;

		public DaisyXHtml AddXHtml(ChapterList.JDXChapter topChapter)
		{
			// File names count from 1 with four digits, so the first call gives text0001.html;
			// SMIL files follow the same scheme, starting at smil0001.smil.
			var x = new DaisyXHtml($"text{xhtmls.Count + 1:0000}.html", topChapter.Name, idgen);
			xhtmls.Add(x);
			return x;
		}

		public DaisySmil AddSmil(ChapterList.JDXChapter chapter)
		{
			var smil = new DaisySmil($"smil{smils.Count + 1:0000}.smil", idgen);
			smil.SetTitle(chapter.Name);
			smil.SetIdentifier(info.Identifier);
			smils.Add(smil);
			return smil;
		}

		/// <summary>
		/// The voice service chooses its dictionary without the preceding text, so it is not used.
		/// </summary>
		public AudioInfo SaveAudio(string text, string precedingText)
		{
			var data = voice.Synth(text);
			audioCount++;
			// Audio names use five digits, starting at audio00001.
			var name = $"audio{audioCount:00000}";
			encoder.Save(data.WaveBuffer, Path.Combine(destFolder, name));
			// Example: an 88200-byte buffer lasts 88200 / 44100 = 2 s, giving clip-begin
			// "npt=0.000s" and clip-end "npt=2.000s".
			var length = TimeSpan.FromSeconds(data.WaveBuffer.Length / (double)BytesPerSecond);
			totalTime += length;
			// The path returned for the SMIL is the base name plus the codec's extension.
			return new AudioInfo(name + encoder.Setting.Codec.GetExtension(), ToNpt(TimeSpan.Zero), ToNpt(length));
		}

		private static string ToNpt(TimeSpan t)
		{
			// Invariant culture keeps the decimal point a dot whatever the machine's locale.
			return string.Format(CultureInfo.InvariantCulture, "npt={0:0.000}s", t.TotalSeconds);
		}

		public string SaveResource(Uri image)
		{
			resourceCount++;
			// Keeps the source file's extension; an existing file of the same name is overwritten.
			var name = $"image{resourceCount:0000}{Path.GetExtension(image.LocalPath)}";
			File.Copy(image.LocalPath, Path.Combine(destFolder, name), true);
			return name;
		}

		public void Save()
		{
			// Hours are not wrapped into days, so 25 h 3 min 4 s becomes "25:03:04". FillMetaData
			// runs here because only now does the NCC body hold every chapter and page.
			Ncc.FillMetaData($"{(int)totalTime.TotalHours:00}:{totalTime.Minutes:00}:{totalTime.Seconds:00}");
			Ncc.Document.Save(Path.Combine(destFolder, "ncc.html"));
			foreach (var smil in smils)
			{
				smil.Document.Save(Path.Combine(destFolder, smil.FileName));
			}
			foreach (var x in xhtmls)
			{
				x.Document.Save(Path.Combine(destFolder, x.FileName));
			}
		}
	}
}
