/*
 * Holds the document reader options for every supported format in one serializable, bindable
 * object. It implements each format's reader setting interface, so one instance can be passed
 * wherever any of those interfaces is expected. The field initializers, the constructor and Reset
 * all apply the same defaults. Reset goes through the property setters, so it raises
 * PropertyChanged for each value that actually changes, while construction raises none.
 */
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.Excel;
using Cydevex.JukeDoX.Documents.PDF;
using Cydevex.JukeDoX.Documents.PowerPoint;
using Cydevex.JukeDoX.Documents.Texts.CSV;
using Cydevex.JukeDoX.Documents.Texts.EML;
using Cydevex.JukeDoX.Documents.Texts.Text;
using Cydevex.JukeDoX.Documents.Word;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Windows;
using System.Runtime.CompilerServices;


namespace Cydevex.JukeDoX.Documents
{
    [Serializable]
    public class ReaderSetting : INotifyPropertyChanged,
        IDocxReaderSetting, IXlsxReaderSetting, IPptxReaderSetting, IPDFReaderSetting,
        IEPUBReaderSetting, IEMLReaderSetting, ICSVReaderSetting, ITextReaderSetting
    {
        private bool _AutoRegisterRuby;
        private bool _DocxTableAsTable;
        private bool _DocxReplaceRuby;
        private int _DocxHeaddingDepth = 6;
        private int _MinColumnCount = 5;
        private int _MinRowCount = 5;
        private bool _XlsxReplaceRuby;
        private bool _PdfOutlineMode = true;
        private EPUB3RubyMode _EPUB3RubyMode;
        /// <summary>
        /// SetField compares arrays by reference. Assigning a new array with the same contents
        /// still raises PropertyChanged, and editing an element in place raises nothing.
        /// </summary>
        private string[] _CSVDelimiters = new[] { ",", };
        /// <summary>
        /// The default ruby enclosure is the pair 《 and 》.
        /// </summary>
        private AozoraRubyEnclosure[] _TextAozoraRubyStyle = new[] { new AozoraRubyEnclosure() { RubyStart = "《", RubyEnd = "》" } };
        private TextAozoraRubyMode _TextAozoraRubyMode;
        private bool _TextDeleteNewLine;
        /// <summary>
        /// The default paragraph separator follows Environment.NewLine, so it differs by platform:
        /// CRLF on Windows and LF elsewhere.
        /// </summary>
        private string[] _TextParagraphSplitSign = new[]{ Environment.NewLine };

        /// <summary>
        /// Repeats the field initializer defaults by writing the fields directly, so no
        /// notification is raised.
        /// </summary>
        public ReaderSetting()
        {
            this._AutoRegisterRuby = false;
            this._DocxTableAsTable = false;
            this._DocxReplaceRuby = false;
            this._DocxHeaddingDepth = 6;
            this._MinColumnCount = 5;
            this._MinRowCount = 5;
            this._XlsxReplaceRuby = false;
            this._PdfOutlineMode = true;
            this._EPUB3RubyMode = EPUB3RubyMode.DoNothing;
            this._CSVDelimiters = new[] { ",", };
            this._TextAozoraRubyStyle = new[] { new AozoraRubyEnclosure() { RubyStart = "《", RubyEnd = "》" } };
            this._TextAozoraRubyMode = TextAozoraRubyMode.OverWrite;
            this._TextDeleteNewLine = false;
            this._TextParagraphSplitSign = new[] { Environment.NewLine };
        }

        /// <summary>
        /// AutoRubySaver.TrySave reads this flag, and when it is false no ruby reading is
        /// registered.
        /// </summary>
        public bool AutoRegisterRuby {
            get => this._AutoRegisterRuby;
            set => SetField(ref this._AutoRegisterRuby, value);
        }
        public bool DocxTableAsTable {
            get => this._DocxTableAsTable;
            set => SetField(ref this._DocxTableAsTable, value);
        }
        public bool DocxReplaceRuby {
            get => this._DocxReplaceRuby;
            set => SetField(ref this._DocxReplaceRuby, value);
        }
        public int DocxHeaddingDepth {
            get => this._DocxHeaddingDepth;
            set => SetField(ref this._DocxHeaddingDepth, value);
        }
        public int MinColumnCount {
            get => this._MinColumnCount;
            set => SetField(ref _MinColumnCount, value);
        }
        public int MinRowCount {
            get => this._MinRowCount;
            set => SetField(ref _MinRowCount, value);
        }
        public bool XlsxReplaceRuby {
            get => this._XlsxReplaceRuby;
            set => SetField(ref _XlsxReplaceRuby, value);
        }
        public bool PdfOutlineMode {
            get => this._PdfOutlineMode;
            set => SetField(ref _PdfOutlineMode, value);
        }
        public EPUB3RubyMode EPUB3RubyMode {
            get => this._EPUB3RubyMode;
            set => SetField(ref _EPUB3RubyMode, value);
        }
        public string[] CSVDelimiters {
            get => this._CSVDelimiters;
            set => SetField(ref _CSVDelimiters, value);
        }
        public AozoraRubyEnclosure[] TextAozoraRubyStyle {
            get => this._TextAozoraRubyStyle;
            set => SetField(ref _TextAozoraRubyStyle, value);
        }
        public TextAozoraRubyMode TextAozoraRubyMode {
            get => this._TextAozoraRubyMode;
            set => SetField(ref _TextAozoraRubyMode, value);
        }
        public bool TextDeleteNewLine {
            get => this._TextDeleteNewLine;
            set => SetField(ref _TextDeleteNewLine, value);
        }
        public string[] TextParagraphSplitSign {
            get => this._TextParagraphSplitSign;
            set => SetField(ref _TextParagraphSplitSign, value);
        }

        /// <summary>
        /// The three array-typed properties get new arrays here, so they always raise
        /// PropertyChanged on Reset even when their contents already match the defaults. The scalar
        /// properties raise it only when they differ from the default.
        /// </summary>
        public void Reset()
        {
            this.AutoRegisterRuby = false;
            this.DocxTableAsTable = false;
            this.DocxReplaceRuby = false;
            this.DocxHeaddingDepth = 6;
            this.MinColumnCount = 5;
            this.MinRowCount = 5;
            this.XlsxReplaceRuby = false;
            this.PdfOutlineMode = true;
            this.EPUB3RubyMode = EPUB3RubyMode.DoNothing;
            this.CSVDelimiters = new[] { ",", };
            this.TextAozoraRubyStyle = new[] { new AozoraRubyEnclosure() { RubyStart = "《", RubyEnd = "》" } };
            this.TextAozoraRubyMode = TextAozoraRubyMode.OverWrite;
            this.TextDeleteNewLine = false;
            this.TextParagraphSplitSign = new[] { Environment.NewLine };
        }

        #region INotifyPropertyChanged 実装

        /// <summary>
        /// The event's backing field is excluded from serialization, so a deserialized instance
        /// starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns false and raises nothing when the default equality comparer finds the old and
        /// new values equal. Otherwise it stores the value and notifies with the caller's property
        /// name.
        /// </summary>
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
