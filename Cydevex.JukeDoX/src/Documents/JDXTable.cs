/*
 * Holds a parsed table together with a grid of JDXTableCell wrappers, one for each source cell
 * with its row and column index, plus a selected rectangular range. Callers get cells either all
 * at once or within a GridRange, in row-major order when the read mode is Horizontal and in
 * column-major order otherwise. The constructor selects the whole table, and each later
 * SelectedRange change raises PropertyChanged so listeners can rebuild their views. GridRange
 * bounds are inclusive at both ends and default to -1, so a range whose bounds were never set
 * matches no cell.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Playback;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Collections.Concurrent;

namespace Cydevex.JukeDoX.Documents {
    public class JDXTable : INotifyPropertyChanged {

        /// <summary>
        /// Read on every GetAll and GetRange call, so a change of read mode takes effect on the
        /// next enumeration.
        /// </summary>
        private readonly ITableSetting tblSetting;
        private GridRange _SelectedRange = null;
        public JDXTable(Table table,ITableSetting tblSetting) {
            this.Rows = table;
            this.tblSetting = tblSetting;
            this.Cells = CreateCells(table);
            this.SelectAllCell();
        }

        /// <summary>
        /// Builds the jagged cell grid: rows may differ in length, and cell [ri][ci] wraps the
        /// ci-th content of row ri.
        /// </summary>
        private static IList<IList<JDXTableCell>> CreateCells(Table table) {
            return table.Select((r,ri) => r.Select((c,ci) => new JDXTableCell(c, ri, ci)).ToList() as IList<JDXTableCell>).ToList() as IList<IList<JDXTableCell>>;
        }

        private Table Rows { get; }
        public IList<IList<JDXTableCell>> Cells { get; } 
        public GridRange SelectedRange {
            get { return _SelectedRange; }
            // GridRange does not override Equals, so any newly created range counts as a change
            // and raises PropertyChanged, while assigning the same instance again does not.
            set { this.SetField(ref this._SelectedRange, value); }
        }

        public Table GetTable() {
            return this.Rows;
        }

        /// <summary>
        /// The upper bounds are set to the counts, one past the last index, which still covers
        /// every cell because the range test is inclusive and the loops stop at the real sizes. An
        /// empty table makes GetColumnCount throw, because Max on an empty sequence throws
        /// InvalidOperationException.
        /// </summary>
        public void SelectAllCell() {
            this.SelectedRange = new GridRange() {
                ColumnFrom = 0,
                ColumnTo = this.GetColumnCount(),
                RowFrom = 0,
                RowTo = this.GetRowCount()
            };
        }
        public int GetRowCount() {
            return this.Rows.Count;
        }
        /// <summary>
        /// Returns the length of the longest row, so a jagged table reports its widest row.
        /// </summary>
        public int GetColumnCount() {
            return this.Rows.Max(r => r.Count);
        }

        public IEnumerable<JDXTableCell> GetAll() {
            if (this.tblSetting.TableReadMode == TableReadMode.Horizontal) {
                return this.GetAllHorizontal();
            } else {
                return this.GetAllVertical();
            }
        }
        public IEnumerable<JDXTableCell> GetRange(GridRange range) {
            if (this.tblSetting.TableReadMode == TableReadMode.Horizontal) {
                return GetByRangeHorizontal(range);
            } else {
                return GetByRangeVertical(range);
            }
        }

        public IEnumerable<JDXTableCell> GetAllHorizontal() {
            for (int row = 0; row < this.Cells.Count; row++) {
                for (int col = 0; col < this.Cells[row].Count; col++) {
                    yield return this.Cells[row][col];
                }
            }
        }
        public IEnumerable<JDXTableCell> GetByRangeHorizontal(GridRange range) {
            // A null range yields nothing instead of throwing.
            if (range == null) { yield break; }
            for (int row = 0; row < this.Cells.Count; row++) {
                if (range.RowFrom <= row && row <= range.RowTo) {
                    for (int col = 0; col < this.Cells[row].Count; col++) {
                        if (range.ColumnFrom <= col && col <= range.ColumnTo) {
                            yield return this.Cells[row][col];
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the columns up to the widest row and skips rows too short to have that column;
        /// rows of lengths 2 and 3 give (0,0), (1,0), (0,1), (1,1), (1,2).
        /// </summary>
        public IEnumerable<JDXTableCell> GetAllVertical() {
            for (int cc = this.Cells.Max(r => r.Count),col = 0; col < cc; col++) {
                for (int row = 0; row < this.Cells.Count; row++) {
                    if (col < this.Cells[row].Count) {
                        yield return this.Cells[row][col];
                    }
                }
            }
        }
        public IEnumerable<JDXTableCell> GetByRangeVertical(GridRange range) {
            if (range == null) { yield break; }
            for (int cc = this.Cells.Max(r => r.Count),col = 0; col < cc; col++) {
                if (range.ColumnFrom <= col && col <= range.ColumnTo) {
                    for (int row = 0; row < this.Cells.Count; row++) {
                        if (col < this.Cells[row].Count) {
                            if (range.RowFrom <= row && row <= range.RowTo) {
                                yield return this.Cells[row][col];
                            }
                        }
                    }
                }
            }
        }

        public override string ToString() {
            var buf = this.GetAll().Select(c => c.ToString()).ToArray();
            return String.Join(Environment.NewLine, buf);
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

    public class GridRange {
        public int ColumnFrom { get; set; } = -1;
        public int ColumnTo { get; set; } = -1;
        public int RowFrom { get; set; } = -1;
        public int RowTo { get; set; } = -1;
    }
}
