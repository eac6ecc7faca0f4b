/*
 * Keeps DocumentFile items unique by FilePath, compared as exact ordinal strings, so inserting a
 * file whose path is already present is silently ignored. The Move methods reorder one item: they
 * ignore a null target, throw ArgumentException for a target not in the list and do nothing at the
 * boundary. Removing an item clears its Document first.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Cydevex.JukeDoX.FileList
{
    public class DocumentFileCollection : ObservableCollection<DocumentFile>
    {
        public DocumentFile Get(string path)
        {
            return this.FirstOrDefault(f => f.FilePath == path);
        }

        public bool Contains(string path)
        {
            return this.Any(f => f.FilePath == path);
        }

        public void MoveTop(DocumentFile target)
        {
            if (target == null)
            {
                return;
            }

            int oldIndex = this.IndexOf(target);
            if (oldIndex == -1)
            {
                throw new System.ArgumentException();
            }
            this.Move(oldIndex, 0);
        }

        public void MoveUp(DocumentFile target)
        {
            if (target == null)
            {
                return;
            }

            int oldIndex = this.IndexOf(target);
            if (oldIndex == -1)
            {
                throw new System.ArgumentException();
            }

            if (oldIndex == 0)
            {
                return;
            }
            this.Move(oldIndex, oldIndex - 1);
        }

        public void MoveDown(DocumentFile target)
        {
            if (target == null)
            {
                return;
            }

            int oldIndex = this.IndexOf(target);
            if (oldIndex == -1)
            {
                throw new System.ArgumentException();
            }

            int bottom = this.Count - 1;

            // Already last, including a single-item list, so nothing moves.
            if (oldIndex >= bottom)
            {
                return;
            }

            this.Move(oldIndex, oldIndex + 1);
        }

        public void MoveBottom(DocumentFile target)
        {
            if (target == null)
            {
                return;
            }

            int oldIndex = this.IndexOf(target);
            if (oldIndex == -1)
            {
                throw new System.ArgumentException();
            }

            int currentBottomIndex = this.Count - 1;
            if (oldIndex >= currentBottomIndex)
            {
                return;
            }
            // With four items, a target at index 1 moves to index 3.
            Move(oldIndex, currentBottomIndex);
        }




        protected override void InsertItem(int index, DocumentFile item)
        {
            // Add also reaches this override, so adding a duplicate path leaves Count unchanged
            // and raises no event.
            if (this.Any(i => i.FilePath == item.FilePath))
            {
                return;
            }
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, DocumentFile item)
        {
            base.SetItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            // Only single removals clear Document; ClearItems passes straight to the base, and
            // Move uses the base Collection methods, so neither reaches this override.
            this[index].Document = null; // 参照を切っておく
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
        }

    }
}
