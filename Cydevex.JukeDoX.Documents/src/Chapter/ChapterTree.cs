/*
 * Holds a document's chapters as a tree built from a flat list in reading order, where Level gives
 * depth. ChapterTree.Append puts each chapter at the top level or walks down the rightmost branch
 * to nest it, so calls must follow document order. DocumentChapter walks its children depth-first.
 * HasParagraphs and HasTables are plain flags, set apart from Paragraphs or Table.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.Chapter
{
    // chapter
    public class DocumentChapter : IChapter
    {
        // has paragraphs
        public bool HasParagraphs { get; set; }

        // has table
        public bool HasTables { get; set; }

        // Name
        public string Name { get; set; }

        // Level
        public int? Level { get; set; }

        // Paragraphs
        public Paragraphs Paragraphs { get; set; }

        // Table
        public Table Table { get; set; }

        // children

        public ChapterCollection Children { get; } = new ChapterCollection();

        // descendends
        public IEnumerable<IChapter> Descendends()
        {
            // Pre-order walk below this chapter: each child comes before its own descendants, and
            // this chapter itself is left out.
            foreach (var chapter in this.Children.SelectMany(c => c.SelfAndDescendends()))
            {
                yield return chapter;
            }
        }

        // self and descendends
        public IEnumerable<IChapter> SelfAndDescendends()
        {
            yield return this;

            foreach (var chapter in this.Children.SelectMany(c => c.SelfAndDescendends()))
            {
                yield return chapter;
            }
        }
    }

    // tree
    public class ChapterTree
    {
        // Name
        public string Name { get; set; }

        // children
        public ChapterCollection Children { get; } = new ChapterCollection();

        // get all chapters
        public IEnumerable<IChapter> GetAllChapters() =>
            this.Children.SelectMany(c => c.SelfAndDescendends());

        // append
        public void Append(IChapter c)
        {
            // Worked order for levels 1, 2, 3, 2: the 1 goes on top, the 2 under it, the 3 under
            // that 2, and the last 2 becomes the 1's second child.
            if (!this.Children.Any())
            {
                // first item
                this.Children.Add(c);
                return;
            }

            // level
            if (c.Level == null)
            {
                // add children
                this.Children.Add(c);
                return;
            }

            // level is zero
            if (c.Level == 0)
            {
                // add
                this.Children.Add(c);
                return;
            }

            // Null and zero levels have returned above, so c.Level.Value below cannot throw.
            var last = this.Children.Last();

            // A last top-level chapter at c's level or deeper makes c its sibling; one with no
            // level never matches, so c goes beneath it.
            if (last.Level != null &&
                last.Level.Value >= c.Level.Value)
            {
                // add
                this.Children.Add(c);
                return;
            }

            // append to parent
            this.Append(last, c);
        }

        // append to parent
        private void Append(IChapter parent, IChapter c)
        {
            // Descends while the last child has no level or a lower one, then adds c beside the
            // first last child at c's level or deeper.
            if (!parent.Children.Any())
            {
                // first item
                parent.Children.Add(c);
                return;
            }

            var last = parent.Children.Last();
            if (last.Level == null ||
                last.Level.Value < c.Level.Value)
            {
                // append
                this.Append(last, c);
                return;
            }

            // add
            parent.Children.Add(c);
        }

    }

    // children
    public class ChapterCollection : ObservableCollection<IChapter>
    {
    }
}
