using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Cursor over the files to play, taken once from the file list: in list order, or with shuffle
    /// play the starting file first and the others in random order. Moves pass over files whose
    /// Document is not loaded, and raise FilePositionChanged only when the file really changes.
    /// </summary>
    class FilePlaybackPosition : IFilePosition
    {
        private static readonly Random random = new Random();

        private int index;

        public FilePlaybackPosition(DocumentFile file, DocumentFileCollection files, IPlaybackSetting setting)
        {
            if (setting.IsShufflePlay)
            {
                this.Files = new[] { file }.Concat(files.Where(f => f != file).OrderBy(f => random.Next())).ToList();
            }
            else
            {
                this.Files = files.ToList();
            }

            this.index = this.Files.IndexOf(file);
        }

        public event EventHandler<PositionChangedEventArgs> FilePositionChanged;

        public IList<DocumentFile> Files { get; }

        public DocumentFile Current => this.Files[this.index];

        private IEnumerable<int> Indexes => Enumerable.Range(0, this.Files.Count);

        public bool MoveNext()
        {
            return this.MoveTo(this.Indexes.Where(i => i > this.index), false);
        }

        public bool MovePrev()
        {
            return this.MoveTo(this.Indexes.Where(i => i < this.index).Reverse(), true);
        }

        public bool MoveToStart()
        {
            return this.MoveTo(this.Indexes, false);
        }

        public bool MoveToEnd()
        {
            return this.MoveTo(this.Indexes.Reverse(), true);
        }

        /// <summary>
        /// A file that is not in the list, or not loaded, leaves the position unchanged.
        /// </summary>
        public void Seek(DocumentFile file)
        {
            var i = this.Files.IndexOf(file);

            this.MoveTo(this.Indexes.Where(n => n == i), i < this.index);
        }

        /// <summary>
        /// Moves to the first loaded file among the candidates.
        /// </summary>
        private bool MoveTo(IEnumerable<int> candidates, bool isReverse)
        {
            var newIndex = candidates.Where(i => this.Files[i].Document != null).DefaultIfEmpty(-1).First();

            if (newIndex == -1 || newIndex == this.index)
            {
                return false;
            }

            this.index = newIndex;
            this.FilePositionChanged?.Invoke(this, new PositionChangedEventArgs(isReverse));
            return true;
        }
    }
}
