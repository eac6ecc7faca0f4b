/*
 * Connects the main text view to the document model and the view settings. DocumentSync tracks the
 * current document's FlowDocumentSync, a selected-text flag follows the RichTextBox selection, and
 * the font size steps through a fixed list. Other methods read caret, selection and text ranges
 * from the box. SetRichTextBox must be called before any method that uses the box, because those
 * methods read the rtb field directly. NamedJDXColor pairs each JDXColor with its display name for
 * lists.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Writer;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Documents
{
    public class ViewerService : IViewerService, INotifyPropertyChanged
    {
        /// <summary>
        /// Zoom steps in ascending order, 18 entries. ZoomIn and ZoomOut move by one index and stop
        /// at the ends.
        /// </summary>
        public IList<int> TextFontSizes { get; } = new[]
        {
            8,
            9,
            10,
            12,
            14,
            16,
            20,
            24,
            32,
            40,
            48,
            64,
            80,
            96,
            128,
            160,
            192,
            256
        };

        private RichTextBox rtb;
        private readonly DocumentManager docman;
        /// <summary>
        /// The color list is built once from every JDXColor value, in enum order. DocumentSync
        /// follows DocumentManager.CurrentDocument and becomes null when there is no current
        /// document. _TextSelected notifies only when its value flips, and TextSelected is its
        /// read-only view.
        /// </summary>
        public ViewerService(DocumentManager docman, IViewSetting setting)
        {
            this.docman = docman;
            this._Setting = setting;
            this.JDXColors = Enum.GetValues(typeof(JDXColor)).OfType<JDXColor>().Select(c => new NamedJDXColor(c.GetDisplayName(), c)).ToList();
            this.DocumentSync = docman.ObserveProperty(dm => dm.CurrentDocument).Select(d => d?.FlowDocumentSync).ToReadOnlyReactiveProperty();
            this._TextSelected = new Reactive.Bindings.ReactiveProperty<bool>(false, Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged);
            this.TextSelected = this._TextSelected.ToReadOnlyReactiveProperty(false, Reactive.Bindings.ReactivePropertyMode.DistinctUntilChanged);
        }
        public Reactive.Bindings.ReadOnlyReactiveProperty<FlowDocumentSync> DocumentSync { get; }
        public Reactive.Bindings.ReadOnlyReactiveProperty<bool> TextSelected { get; }
        private readonly Reactive.Bindings.ReactiveProperty<bool> _TextSelected;

        /// <summary>
        /// Subscribes to the box's SelectionChanged event, so each call adds another handler to the
        /// given box.
        /// </summary>
        public void SetRichTextBox(RichTextBox rtb)
        {
            this.rtb = rtb;
            this.rtb.SelectionChanged += this.Rtb_SelectionChanged;
            this.IsTextEditReady = this.rtb != null;
        }
        private void Rtb_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            // A selection of only whitespace counts as no selection.
            var text = this.GetSelectedText();
            this._TextSelected.Value = !string.IsNullOrWhiteSpace(text);
        }


        private bool _IsTextEditReady;
        public bool IsTextEditReady {
            get => _IsTextEditReady;
            set => SetField(ref _IsTextEditReady, value);
        }
        public IReadOnlyList<NamedJDXColor> JDXColors { get; private set; }
        private IViewSetting _Setting;
        public IViewSetting Setting {
            get => _Setting;
            set => SetField(ref _Setting, value);
        }
        /// <summary>
        /// These bounds are indexes into TextFontSizes, not font sizes: 0 and Count - 1, which is
        /// 17.
        /// </summary>
        public int TextFontSizeMin { get; } = 0;
        public int TextFontSizeMax => TextFontSizes.Count - 1;
        /// <summary>
        /// Example: 16 is at index 5, so ZoomIn gives index 6 and size 20. At 192 (index 16) the
        /// next index, 17, reaches the maximum and gives 256, and at 256 the size stays 256. A size
        /// not in the list, such as 15, is reset to 16 rather than stepped.
        /// </summary>
        public void ZoomIn()
        {
            var current = Setting.TextFontSize;
            var cur_i = TextFontSizes.IndexOf(current);
            if(cur_i == -1)
            {
                Setting.TextFontSize = 16;
                return;
            }
            var res_i = cur_i + 1;
            if(res_i >= TextFontSizeMax)
            {
                Setting.TextFontSize = TextFontSizes[TextFontSizeMax];
                return;
            }
            if(res_i <= TextFontSizeMin)
            {
                Setting.TextFontSize = TextFontSizes[TextFontSizeMin];
                return;
            }
            Setting.TextFontSize = TextFontSizes[res_i];
        }
        /// <summary>
        /// Mirror of ZoomIn: 16 at index 5 gives 14, and 9 at index 1 gives index 0, size 8, which
        /// is also the floor.
        /// </summary>
        public void ZoomOut()
        {
            var current = Setting.TextFontSize;
            var cur_i = TextFontSizes.IndexOf(current);
            if (cur_i == -1)
            {
                Setting.TextFontSize = 16;
                return;
            }
            var res_i = cur_i - 1;
            if (res_i >= TextFontSizeMax)
            {
                Setting.TextFontSize = TextFontSizes[TextFontSizeMax];
                return;
            }
            if (res_i <= TextFontSizeMin)
            {
                Setting.TextFontSize = TextFontSizes[TextFontSizeMin];
                return;
            }
            Setting.TextFontSize = TextFontSizes[res_i];
        }
        /// <summary>
        /// Inserts the literal text "&lt;" + tag + value + "&gt;" at the caret, with nothing
        /// between tag and value; tag "p" with value "1" gives "&lt;p1&gt;".
        /// </summary>
        public void InputTag(string tag, string value)
        {
            var inserttext = $"<{tag}{value}>";
            var pos = this.rtb.CaretPosition;
            pos.InsertTextInRun(inserttext);
        }
        public ParagraphOffset GetCaret()
        {
            var start = this.rtb.CaretPosition;
            return start.GetParagraphOffset();
        }
        /// <summary>
        /// The range runs from the caret to the end of the document's last paragraph, with both
        /// ends converted to paragraph offsets.
        /// </summary>
        public DocumentRange GetCaretToViewEnd()
        {
            var start = this.rtb.CaretPosition;
            var start_point = start.GetParagraphOffset();
            var end_point = start.DocumentEnd.GetLastParagraph().ContentEnd.GetParagraphOffset();
            return new DocumentRange(start_point, end_point);
        }
        public DocumentRange GetTextSelection()
        {
            return this.rtb.Selection.GetDocumentRange();
        }

        public string GetSelectedText()
        {
            return this.rtb.Selection.Text;
        }

        /// <summary>
        /// Gives the text from the start of the document up to the start of the selection,
        /// excluding the selection itself.
        /// </summary>
        public string GetSelectedTextBefore()
        {
            var sel = this.rtb.Selection;
            var r = new TextRange(sel.Start.DocumentStart, sel.Start);
            return r.Text;
        }
        /// <summary>
        /// Gives the text from the caret to the end of the document.
        /// </summary>
        public string GetTextFromCaret()
        {
            var start = this.rtb.CaretPosition;
            var r = new TextRange(start, start.DocumentEnd);
            return r.Text;
        }
        /// <summary>
        /// Does nothing when there is no current document.
        /// </summary>
        public void SyncDoc()
        {
            var sync = this.DocumentSync.Value;
            if (sync == null) return;
            sync.Save();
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
    /// <summary>
    /// Pairs a color with its display text. Item1 and Item2 read and write the same two fields as
    /// DisplayValue and Value, giving tuple-style access, and ToString returns the display text.
    /// </summary>
    public class NamedJDXColor
    {
        public NamedJDXColor(string display, JDXColor value)
        {
            this.display = display;
            this.value = value;
        }

        public NamedJDXColor()
        {
        }

        private string display;
        public string DisplayValue {
            get { return display; }
            set { display = value; }
        }
        private JDXColor value;
        public JDXColor Value {
            get { return this.value; }
            set { this.value = value; }
        }

        public string Item1 {
            get { return this.display; }
            set { this.display = value; }
        }

        public JDXColor Item2 {
            get { return this.value; }
            set { this.value = value; }
        }



        public override string ToString()
        {
            return display;
        }
    }

}
