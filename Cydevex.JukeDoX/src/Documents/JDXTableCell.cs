/*
 * Wraps one table cell's Contents with its row and column position and an editable Text, which is
 * copied from the contents at construction. Setting Text to a new value raises PropertyChanged and
 * rewrites the wrapped Contents, so edits made through this object reach the Contents.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Documents {
    public class JDXTableCell : INotifyPropertyChanged{
        public JDXTableCell(Contents contents, int rowIndex, int columnIndex) {
            this.Contents = contents;
            this.RowIndex = rowIndex;
            this.ColmnIndex = columnIndex;
            this._Text = contents.Text;
        }
        public int RowIndex { get; }
        public int ColmnIndex { get; }
        private Contents Contents { get; }

        private string _Text;
        public string Text {
            get {
                return this._Text;
            }
            set {
                if (this.SetField(ref _Text, value)) {
                    this.UpdateContents();
                }
            }
        }

        /// <summary>
        /// Rebuilds the contents as the new text followed by the non-text items that were there
        /// before, so an image that sat before or between pieces of text ends up after the text.
        /// </summary>
        private void UpdateContents() {
            var nonTextItems = this.Contents.Where(c => c.ContentType != ContentType.Text).ToArray();
            this.Contents.Clear();
            this.Contents.AppendText(this._Text);
            foreach (var item in nonTextItems) {
                this.Contents.Add(item);
            }
        }

        /// <summary>
        /// Tests inclusive bounds on all four sides; with RowFrom 1 and RowTo 2, rows 1 and 2 pass,
        /// and a range left at its -1 defaults matches no cell.
        /// </summary>
        public bool IsIn(GridRange gr) {
            var rowFrom = this.RowIndex >= gr.RowFrom;
            var rowTo = this.RowIndex <= gr.RowTo;
            var colFrom = this.ColmnIndex >= gr.ColumnFrom;
            var colTo = this.ColmnIndex <= gr.ColumnTo;

            return rowFrom && rowTo && colFrom && colTo;
        }

        public Contents GetContents() {
            return this.Contents;
        }

        public override string ToString() {
            return this.Text;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "") {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return false; }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName]string name = "") {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
