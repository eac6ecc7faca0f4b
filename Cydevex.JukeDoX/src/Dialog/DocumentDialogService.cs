/*
 * Shows the standard file and folder dialogs used to pick documents, DAISY folders and file lists,
 * and returns the chosen path. The document filters are built from the selectors' description and
 * extension pairs. The file-list filter and default name come from the document config. No method
 * here reads or writes a file.
 */
using Cydevex.JukeDoX.Documents;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Cydevex.JukeDoX.Dialog
{
    /// <summary>
    /// 文書を開く・保存する・ファイル一覧を読み書きするときのファイル ダイアログ。
    /// Each method returns the chosen path, or null when the user cancels.
    /// </summary>
    public class DocumentDialogService : IDocumentDialogService, ISaveDocumentDialogService
    {
        private readonly ReaderSelector readers;
        private readonly WriterSelector writers;
        private readonly IDocumentConfig config;

        public DocumentDialogService(ReaderSelector readers, WriterSelector writers, IDocumentConfig config)
        {
            this.readers = readers;
            this.writers = writers;
            this.config = config;
        }

        public string ShowDocumentFile()
        {
            var dlg = new OpenFileDialog() { Filter = ToFilter(this.readers.AllFilter) };
            // ShowDialog returns a nullable bool; comparing it with true treats both false and
            // null as a cancel.
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        /// <summary>
        /// DAISY の文書フォルダを選ぶ
        /// </summary>
        public string ShowDocumentFolder()
        {
            // FolderBrowserDialog is a Windows Forms component, and the using block disposes it
            // after its result is read.
            using (var dlg = new System.Windows.Forms.FolderBrowserDialog())
            {
                return dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dlg.SelectedPath : null;
            }
        }

        public string ShowLoadPlaylistDialog()
        {
            // The config filter is used as it is, so it must already be in the "text|pattern"
            // form.
            var dlg = new OpenFileDialog() { Filter = this.config.PlayListFilter };
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        public string ShowSavePlaylistDialog()
        {
            var dlg = new SaveFileDialog() { Filter = this.config.PlayListFilter, FileName = this.config.DefaultPlayListName };
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        /// <summary>
        /// origName is the document's current path; the dialog starts in its folder with its name
        /// and the first writer's extension.
        /// </summary>
        public string ShowSaveDocument(string origName)
        {
            // For "C:\docs\a.txt" the dialog opens in "C:\docs" with the name "a";
            // GetDirectoryName gives null for a root path, and the dialog then picks its own
            // folder.
            var dlg = new SaveFileDialog()
            {
                Filter = ToFilter(this.writers.Filter),
                FileName = Path.GetFileNameWithoutExtension(origName),
                InitialDirectory = Path.GetDirectoryName(origName),
            };
            return dlg.ShowDialog() == true ? dlg.FileName : null;
        }

        /// <summary>
        /// (説明, ".a;.b") の組を "説明|*.a;*.b|..." の形にする
        /// </summary>
        private static string ToFilter(IEnumerable<Tuple<string, string>> filters)
        {
            // ("Text", ".txt;.text") becomes "Text|*.txt;*.text", and further pairs follow after
            // another "|"; only "*" is prepended, so each extension must start with its dot.
            return string.Join("|", filters.Select(f =>
                f.Item1 + "|" + string.Join(";", f.Item2.Split(';').Select(e => "*" + e))));
        }
    }
}
