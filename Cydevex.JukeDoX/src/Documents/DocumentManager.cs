using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents
{
    /// <summary>
    /// 文書ファイルの一覧と現在の文書を管理する。
    /// Opens paths into the file list and loads them, saves them, creates new documents, and
    /// keeps the file list on disk.
    /// </summary>
    public class DocumentManager : INotifyPropertyChanged
    {
        private readonly ReaderSelector readers;
        private readonly IDocumentNotifier notify;
        private readonly IAutoRubySaver rubysaver;
        private readonly ITableSetting tblSetting;
        private readonly IDocumentConfig config;
        private readonly IFileListReader listReader;
        private readonly IFileListWriter listWriter;
        private readonly DocumentSaver saver;
        private readonly FileCreator creator;
        private DocumentLoader loader;

        public DocumentManager(ReaderSelector readers, WriterSelector writers, IDocumentNotifier notify, IAutoRubySaver rubysaver,
            ITableSetting tblSetting, ISaveDocumentDialogService saveDialog, IDocumentConfig config,
            IFileListReader listReader, IFileListWriter listWriter)
        {
            this.readers = readers;
            this.notify = notify;
            this.rubysaver = rubysaver;
            this.tblSetting = tblSetting;
            this.config = config;
            this.listReader = listReader;
            this.listWriter = listWriter;
            this.saver = new DocumentSaver(writers, saveDialog);
            this.creator = new FileCreator(config);
        }

        /// <summary>
        /// 開いている文書ファイルの一覧
        /// </summary>
        public DocumentFileCollection FileList { get; } = new DocumentFileCollection();

        private DocumentFile _CurrentFile;
        /// <summary>
        /// 現在の文書ファイル。CurrentDocument follows its Document, also when it is loaded later.
        /// </summary>
        public DocumentFile CurrentFile {
            get => _CurrentFile;
            set
            {
                var old = _CurrentFile;
                if (!SetField(ref _CurrentFile, value)) return;
                if (old != null) old.PropertyChanged -= this.CurrentFile_PropertyChanged;
                if (value != null) value.PropertyChanged += this.CurrentFile_PropertyChanged;
                this.CurrentDocument = value?.Document;
            }
        }
        private void CurrentFile_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DocumentFile.Document))
            {
                this.CurrentDocument = this.CurrentFile?.Document;
            }
        }

        private DocumentData _CurrentDocument;
        /// <summary>
        /// 現在の文書
        /// </summary>
        public DocumentData CurrentDocument {
            get => _CurrentDocument;
            private set => SetField(ref _CurrentDocument, value);
        }

        private IList<DocumentFile> _CurrentFiles;
        /// <summary>
        /// 再生の対象になっている文書ファイル
        /// </summary>
        public IList<DocumentFile> CurrentFiles {
            get => _CurrentFiles;
            private set => SetField(ref _CurrentFiles, value);
        }

        public void SetCurrentFiles(DocumentFile file, IList<DocumentFile> files)
        {
            this.CurrentFiles = files;
            this.CurrentFile = file;
        }

        /// <summary>
        /// 現在の文書のチャプターを選択する。The view is left alone when the chapter is already
        /// current.
        /// </summary>
        public void SetCurrentChapter(JDXChapter chapter)
        {
            var doc = this.CurrentDocument;
            if (doc == null || doc.CurrentChapter == chapter) return;
            doc.SetChapter(chapter);
        }

        /// <summary>
        /// ファイルを開く。Files and the DAISY folders that a reader supports go into the list (a
        /// path already there is not added again), the first becomes current, and each is loaded.
        /// Any other path is reported as not loaded.
        /// </summary>
        public async Task Open(IEnumerable<string> paths)
        {
            var files = new List<DocumentFile>();
            foreach (var item in paths)
            {
                var path = Path.GetFullPath(item);
                var exists = File.Exists(path) || this.readers.IsSpecialFolder(path);
                if (!exists || !this.readers.GetDocumentTypes().Any(t => t.IsSupported(path)))
                {
                    this.notify.RaiseDocumentLoadFailed(path, "読み込みできないファイルです。");
                    continue;
                }
                var file = this.FileList.FirstOrDefault(f => PathUtil.Equals(f.FilePath, path));
                if (file == null)
                {
                    file = new DocumentFile(path);
                    this.FileList.Add(file);
                }
                files.Add(file);
            }
            if (files.Any()) this.CurrentFile = files[0];
            await this.LoadAll(files);
        }

        /// <summary>
        /// 文書を読み込む。A file that fails to load is closed, as the loader's message tells the
        /// user.
        /// </summary>
        public async Task<bool> Load(DocumentFile file)
        {
            var reader = this.readers.Select(file.FilePath);
            using (var loader = new DocumentLoader(file, reader, this.notify, this.rubysaver, this.tblSetting))
            {
                this.loader = loader;
                var loaded = await loader.Load();
                if (this.loader == loader) this.loader = null;
                if (!loaded) this.Close(file);
                return loaded;
            }
        }

        private async Task LoadAll(IEnumerable<DocumentFile> files)
        {
            foreach (var file in files)
            {
                await this.Load(file);
            }
        }

        /// <summary>
        /// 読み込み中の文書の読み込みを取り消す
        /// </summary>
        public void CancelLoading()
        {
            this.loader?.CancellLoading();
        }

        /// <summary>
        /// 文書ファイルを閉じる
        /// </summary>
        public void Close(DocumentFile file)
        {
            if (this.CurrentFile == file) this.CurrentFile = null;
            this.FileList.Remove(file);
        }

        /// <summary>
        /// 文書を保存する。A file in edit (IsEditting) is overwritten; any other is saved as a new
        /// file.
        /// </summary>
        /// <returns>保存したファイルパス、保存しなかったらnull</returns>
        public async Task<string> Save(DocumentFile file)
        {
            if (!file.IsEditting) return await this.SaveAs(file);
            return await this.saver.Overwrite(file);
        }

        /// <summary>
        /// 文書を別名で保存する。The saved file goes into the list after the original, in edit,
        /// and is loaded from what was written and made current.
        /// </summary>
        /// <returns>保存したファイルパス、保存しなかったらnull</returns>
        public async Task<string> SaveAs(DocumentFile file)
        {
            var path = await this.saver.CreateNew(file);
            if (path == null) return null;
            var saved = this.FileList.FirstOrDefault(f => PathUtil.Equals(f.FilePath, path));
            if (saved == null)
            {
                saved = new DocumentFile(path);
                this.FileList.Insert(this.FileList.IndexOf(file) + 1, saved);
            }
            else
            {
                saved.Document = null;
            }
            saved.IsEditting = true;
            this.CurrentFile = saved;
            await this.Load(saved);
            return path;
        }

        /// <summary>
        /// 新規文書を作成して開く
        /// </summary>
        public Task CreateNew()
        {
            return this.OpenTemp(this.creator.CreateNewFile());
        }

        /// <summary>
        /// 貼り付けたテキストから新規文書を作成して開く
        /// </summary>
        public Task CreateNew(string initialText)
        {
            return this.OpenTemp(this.creator.CreateNewFile(initialText));
        }

        /// <summary>
        /// The new file is temporary: it is deleted at exit unless saved under another name.
        /// </summary>
        private async Task OpenTemp(string path)
        {
            var file = new DocumentFile(path) { IsTemp = true };
            this.FileList.Add(file);
            this.CurrentFile = file;
            await this.Load(file);
        }

        /// <summary>
        /// 既定のファイルリストを読み込む
        /// </summary>
        public Task LoadFileList()
        {
            return this.LoadFileList(this.config.DefaultPlayListPath);
        }

        /// <summary>
        /// ファイルリストを読み込む。Its files are added to the list with their edit flag, the one
        /// at its last index becomes current, and each is loaded.
        /// </summary>
        public async Task LoadFileList(string path)
        {
            var data = this.listReader.GetItems(path);
            var files = new List<DocumentFile>();
            foreach (var entry in data.Entries.Where(e => !this.FileList.Contains(e.Path)))
            {
                var file = new DocumentFile(entry.Path) { IsEditting = entry.SaveFlag };
                this.FileList.Add(file);
                files.Add(file);
            }
            if (0 <= data.LastIndex && data.LastIndex < data.Entries.Length)
            {
                this.CurrentFile = this.FileList.Get(data.Entries[data.LastIndex].Path);
            }
            await this.LoadAll(files);
        }

        /// <summary>
        /// 既定のファイルリストに保存する
        /// </summary>
        public void SaveFileList()
        {
            this.SaveFileList(this.config.DefaultPlayListPath);
        }

        /// <summary>
        /// ファイルリストを保存する。The last index counts only the files that are written, which
        /// leaves the temporary ones out.
        /// </summary>
        public void SaveFileList(string path)
        {
            var written = this.FileList.Where(f => !f.IsTemp).ToList();
            this.listWriter.Write(path, this.FileList, written.IndexOf(this.CurrentFile));
        }

        /// <summary>
        /// 一時ファイルを削除する (終了時)
        /// </summary>
        public void DeleteTempFiles()
        {
            foreach (var file in this.FileList.Where(f => f.IsTemp))
            {
                File.Delete(file.FilePath);
            }
        }

        #region INotifyPropertyChanged 実装
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }
        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
