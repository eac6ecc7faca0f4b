/*
 * Wraps a parsed chapter tree in bindable view objects. JDXChapterTree copies the source name and
 * builds one JDXChapter per top-level source chapter, and each JDXChapter builds its own children
 * the same way, so the whole source hierarchy is converted once, at construction. A chapter with
 * tables gets a JDXTable and a TableChapterSync, and any other chapter gets a JDXSection and a
 * TextChapterSync. The same table setting is passed down to every level. Name, Children and
 * IsSelected raise PropertyChanged through SetField only when their value changes.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Playback;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Cydevex.JukeDoX.ChapterList
{
    public class JDXChapterTree : INotifyPropertyChanged
    {
        private readonly ChapterTree src;

        /// <summary>
        /// Name and the child list are read from the source only here; src is kept but not read
        /// again by the shown members.
        /// </summary>
        public JDXChapterTree(ChapterTree chapterTree, ITableSetting tblSetting)
        {
            this.src = chapterTree;
            this._Name = chapterTree.Name;
            this._Children = new JDXChapterCollection(
                src.Children.Select(c => new JDXChapter(c, tblSetting)).ToList());
        }
        /// <summary>
        /// Builds an empty tree with no source, a null name and an empty child collection.
        /// </summary>
        public JDXChapterTree()
        {
            this._Children = new JDXChapterCollection();
        }

        private string _Name;

        public string Name {
            get { return this._Name; }
            set { this.SetField(ref this._Name, value); }
        }

        private JDXChapterCollection _Children;
        public JDXChapterCollection Children {
            get { return this._Children; }
            set { this.SetField(ref this._Children, value); }
        }

        /// <summary>
        /// Gives null when the tree has no top-level chapters.
        /// </summary>
        public JDXChapter First()
        {
            // 最初にみつかったチャプターを返す
            return this.Children.FirstOrDefault();
        }

        /// <summary>
        /// Walks depth-first in pre-order. For a top-level A with children A1 and A2, followed by
        /// B, it yields A, A1, A2, B, and it is evaluated lazily as the caller enumerates.
        /// </summary>
        public IEnumerable<JDXChapter> GetAllChapters()
        {
            foreach (var chap in this.Children.SelectMany(c => c.SelfAndDescendends()))
            {
                yield return chap;
            }
        }


        #region INotifyPropertyChanged 実装
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Stores the value and raises PropertyChanged with the calling property's name only when
        /// it differs under the type's default equality, and returns whether it changed.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }
        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }

    public class JDXChapter : INotifyPropertyChanged
    {
        private IChapter src;

        /// <summary>
        /// The kind is decided once from src.HasTables. Table chapters are never selectable and
        /// sync through their table, and all others sync through a section built from the
        /// paragraphs. Children are built recursively with the same table setting, so constructing
        /// one chapter converts its whole subtree.
        /// </summary>
        public JDXChapter(IChapter src, ITableSetting tblSetting)
        {
            this.src = src;
            this._Name = src.Name;
            this.Level = src.Level;
            if (src.HasTables)
            {
                this.IsSectionChapter = false;
                this.IsTableChapter = true;
                this.IsSelectable = false;

                this.Table = new JDXTable(src.Table, tblSetting);
                this.ChapterSync = new TableChapterSync(this.Table, tblSetting);
            }
            else
            {
                this.IsSectionChapter = true;
                this.IsTableChapter = false;
                this.IsSelectable = true;

                this.Section = new JDXSection(src.Paragraphs);
                this.ChapterSync = new TextChapterSync(this.Section);
            }
            this.Children = new JDXChapterCollection(
                src.Children.Select(c => new JDXChapter(c, tblSetting)).ToList());
        }

        /// <summary>
        /// Empty chapter without a source. Every flag stays false, and Section, Table and
        /// ChapterSync stay null.
        /// </summary>
        public JDXChapter()
        {
            this.Children = new JDXChapterCollection();
        }


        /// <summary>
        /// Table chapters always read as unselected and ignore writes, so no PropertyChanged is
        /// raised for them.
        /// </summary>
        private bool _IsSelected;
        public bool IsSelected {
            get
            {
                return !this.IsTableChapter && this._IsSelected;
            }
            set
            {
                if (this.IsTableChapter) return;
                this.SetField(ref this._IsSelected, value);
            }
        }

        private string _Name;
        public string Name {
            get { return this._Name; }
            set { this.SetField(ref this._Name, value); }
        }

        public int? Level { get; }

        public JDXSection Section { get; }

        public JDXTable Table { get; }

        public IChapterSync ChapterSync { get; }
        public JDXChapterCollection Children { get; }

        public bool IsSectionChapter { get; }

        public bool IsTableChapter { get; }

        public bool IsSelectable { get; }

        /// <summary>
        /// Same pre-order walk as SelfAndDescendends, but without this chapter itself.
        /// </summary>
        public IEnumerable<JDXChapter> Descendends()
        {
            foreach (var chap in this.Children.SelectMany(c => c.SelfAndDescendends()))
            {
                yield return chap;
            }
        }
        public IEnumerable<JDXChapter> SelfAndDescendends()
        {
            yield return this;
            foreach (var chap in this.Children.SelectMany(c => c.SelfAndDescendends()))
            {
                yield return chap;
            }
        }

        /// <summary>
        /// Section chapters give their section's text, and table chapters give their table's text.
        /// </summary>
        public override string ToString()
        {
            if (!this.IsTableChapter) return this.Section.ToString();
            return this.Table.ToString();
        }

        #region INotifyPropertyChanged 実装
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }
        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }


    /// <summary>
    /// Observable list of chapters. The list constructor takes the given items as its initial
    /// contents.
    /// </summary>
    public class JDXChapterCollection : System.Collections.ObjectModel.ObservableCollection<JDXChapter>
    {
        public JDXChapterCollection(IList<JDXChapter> list) : base(list) { }
        public JDXChapterCollection()
        {
        }
    }
}
