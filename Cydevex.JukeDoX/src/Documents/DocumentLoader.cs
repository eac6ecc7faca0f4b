/*
 * Loads one DocumentFile through an IDocumentReader, builds DocumentData from the package (chapter
 * tree, properties, rubies), passes the rubies to the auto ruby saver and records the result on
 * the file. Load sets the file's Document, HasLoadingInfo, HasLoadingError and Info, then raises a
 * loaded or failed notification carrying the same text. IsLoading is set for the duration and
 * cleared in finally on both paths. The single CancellationTokenSource made in the constructor
 * supplies the read's token, is cancelled by CancellLoading and is disposed by Dispose.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents
{
    class DocumentLoader : IDisposable
    {
        private readonly DocumentFile file;
        private readonly IDocumentNotifier notify;
        private readonly Reader.IDocumentReader reader;
        private readonly IAutoRubySaver rubysaver;
        private readonly CancellationTokenSource cts;
        private readonly ITableSetting tblSetting;

        public DocumentLoader(DocumentFile file, Reader.IDocumentReader reader, IDocumentNotifier notify, IAutoRubySaver rubysaver, ITableSetting tblSetting)
        {
            this.file = file;
            this.reader = reader;
            this.notify = notify;
            this.rubysaver = rubysaver;
            this.tblSetting = tblSetting;
            cts = new CancellationTokenSource();
        }

        public async Task<bool> Load()
        {
            // A file that already holds a document is not read again, and no notification is
            // raised.
            if (file.Document != null)
            {
                return true;
            }

            try
            {
                file.IsLoading = true;

                var loaded = await CreateDocumentData(reader, cts.Token);
                // The entries TrySave returns feed the info text and HasLoadingInfo; an exception
                // thrown here also fails the load.
                var saved = rubysaver.TrySave(loaded.Rubies);

                // Document is assigned only after reading and saving both succeed, so a failure on
                // either leaves it null through the catch.
                file.Document = loaded;


                var str = GetInfoStr(saved);
                file.HasLoadingInfo = saved.Any();
                file.HasLoadingError = false;
                file.Info = str;
                notify.RaiseDocumentLoaded(this.file.FilePath, str);

                return true;
            }
            catch (Exception ex)
            {

                file.Document = null;

                var str = GetErrorStr(ex);
                notify.RaiseDocumentLoadFailed(this.file.FilePath, str);
                file.HasLoadingInfo = false;
                file.HasLoadingError = true;
                file.Info = str;

                return false;
            }
            finally
            {
                // Runs on success and failure alike, so Info never keeps its loading line after
                // Load returns.
                file.IsLoading = false;
            }
        }

        /// <summary>
        /// An empty list gives an empty string; otherwise a heading line comes first, then one line
        /// per entry with its word and reading.
        /// </summary>
        private string GetInfoStr(System.Collections.Generic.IList<Cydevex.Voices.Dictionary.VoiceDictionaryEntry> saved)
        {
            StringBuilder sb = new StringBuilder();

            if (saved.Any())
            {
                sb.AppendLine("以下の項目が辞書に登録されました。");
                foreach (var item in saved)
                {
                    sb.AppendLine(string.Format("単語:{0} 読み:{1}", item.Word, item.Reading));
                }
            }

            return sb.ToString();
        }

        private string GetErrorStr(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("エラーメッセージ");
            sb.AppendLine("ファイルを開くことができません。読み込みできないファイルの可能性があります。");
            sb.AppendLine("以下エラー詳細");
            // Walks the InnerException chain outermost first, so an exception wrapping one inner
            // exception adds two message lines.
            while (ex != null)
            {
                sb.AppendLine(ex.Message);
                ex = ex.InnerException;
            }
            sb.AppendLine("ファイルは自動で閉じられます。");

            return sb.ToString();
        }

        private async Task<DocumentData> CreateDocumentData(Reader.IDocumentReader reader, CancellationToken t)
        {
            // A loader cancelled before Load throws here, before the reader is called, and Load
            // then reports it as a failure.
            t.ThrowIfCancellationRequested();

            var pkg = await reader.Read(t);

            var tree = new JDXChapterTree(pkg.ChapterTree, tblSetting);
            var prop = new DocumentProperty(pkg.Properties);
            var ruby = new DocumentRuby(pkg.Rubies);

            return new DocumentData(tree, prop, ruby);
        }

        public void CancellLoading()
        {
            // Cancel runs at most once; any exception it throws, such as one after Dispose, is
            // swallowed.
            try
            {
                if (cts != null && !cts.IsCancellationRequested)
                {
                    cts.Cancel();
                }
            }
            catch (Exception)
            {
            }
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        /// <summary>
        /// Only an explicit Dispose releases the token source; the finalizer path touches no
        /// managed object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    cts.Dispose();
                }
                disposedValue = true;
            }
        }

        ~DocumentLoader()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
