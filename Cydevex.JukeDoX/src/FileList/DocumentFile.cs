/*
 * Holds the list-level state of one document file: the path and name fixed at construction, the
 * loaded DocumentData, and flags for selection, temporary, editing, loading and load outcome. Each
 * setter goes through SetField, which raises PropertyChanged only when the value actually changes.
 * Info is rebuilt on every read from the path, a status line for each of loading, temporary and
 * editing that is set, and the stored message, so the setters of those three flags also raise a
 * change for Info. GetTitle gives the display title from the loaded properties.
 */
using Cydevex.JukeDoX.Documents.MetaData;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Cydevex.JukeDoX.FileList
{
    public class DocumentFile : INotifyPropertyChanged
    {
        public DocumentFile(string filePath)
        {
            this.FilePath = filePath;
            this.FileName = Path.GetFileName(this.FilePath);
        }

        public string FilePath { get; }
        public string FileName { get; }

        /// <summary>
        /// Checks the disk on every read and raises no change notification.
        /// </summary>
        public bool IsExists => File.Exists(this.FilePath);

        private Cydevex.JukeDoX.Documents.DocumentData _Document;
        public Cydevex.JukeDoX.Documents.DocumentData Document
        {
            get => _Document;
            // DocumentFileCollection sets this to null when the file is removed, and the loader
            // sets it once reading succeeds.
            set => SetField(ref _Document, value);
        }
        private bool _IsSelected;

        public bool IsSelected
        {
            get => _IsSelected;
            set => SetField(ref _IsSelected, value);
        }

        /// <summary>
        /// 一時ファイルとして最後に削除されます
        /// </summary>
        private bool _IsTemp;
        public bool IsTemp
        {
            get => _IsTemp;
            set
            {
                // Info shows this flag too.
                if (SetField(ref this._IsTemp, value))
                {
                    RaisePropertyChanged(nameof(Info));
                }
            }
        }

        private bool _Editting;
        public bool IsEditting
        {
            get => _Editting;
            set
            {
                if (SetField(ref this._Editting, value))
                {
                    RaisePropertyChanged(nameof(Info));
                }
            }
        }

        private bool _Loading;
        public bool IsLoading
        {
            get => _Loading;
            set
            {
                if (SetField(ref this._Loading, value))
                {
                    RaisePropertyChanged(nameof(Info));
                }
            }
        }

        private bool _HasLoadingError;
        public bool HasLoadingError
        {
            get => _HasLoadingError;
            set => SetField(ref _HasLoadingError, value);
        }

        private bool _HasLoadingInfo;
        public bool HasLoadingInfo
        {
            get => _HasLoadingInfo;
            set => SetField(ref _HasLoadingInfo, value);
        }


        /// <summary>
        /// Holds only the message assigned through the setter; the getter wraps it with the path
        /// and the status lines.
        /// </summary>
        private string _Info;
        public string Info
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // For example, a loading temporary file with message "m" gives the path, the
                // loading line, the temporary line and "m"; Trim drops the trailing newline when
                // the message is empty or null.
                sb.AppendLine(this.FilePath);
                if (this.IsLoading)
                {
                    sb.AppendLine("読み込み中");
                }
                if (this.IsTemp)
                {
                    sb.AppendLine("一時ファイル(終了時削除)");
                }
                if (this.IsEditting)
                {
                    sb.AppendLine("編集中(保存時上書き)");
                }

                sb.Append(_Info);
                return sb.ToString().Trim();
            }
            // Change detection compares the stored message, not the composed text.
            set => this.SetField(ref this._Info, value);
        }


        public override string ToString()
        {
            return this.FileName;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns whether the field changed; setters use a true result to raise extra
        /// notifications such as Info.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }

    public static class DocumentFileExtension
    {
        /// <summary>
        /// Prefers Title, then DcTitle, from the loaded properties. With no document, or neither
        /// property present, it uses the file name without extension, so "story.txt" gives "story".
        /// </summary>
        public static string GetTitle(this DocumentFile file)
        {
            // Props is null when no document is loaded, so both lookups yield null and the file
            // name is used.
            var props = file.Document?.Properties;
            var types = new[] { PropertyType.Title, PropertyType.DcTitle };

            foreach (var item in types)
            {
                var prop = props?.FirstOrDefault(p => p.Type == item);

                if (prop != null) return prop.Value;
            }
            return Path.GetFileNameWithoutExtension(file.FilePath);
        }
    }
}
