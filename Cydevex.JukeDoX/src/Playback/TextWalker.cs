/*
 * Splits a string into pieces on demand with an ITextSplitter and lets a caller step through them
 * in both directions. Pieces live in a linked list in text order, each a StringWithPosition with
 * its start and the index just past it. The list begins with the piece at the constructor's index
 * and grows only where a move meets a gap. Gaps are split forward from a start or backward from an
 * end, never running past a piece already known. Seek jumps to the piece containing a character
 * offset, searching from whichever end of the text is nearer.
 */
using System.Collections.Generic;
using System.Linq;
using Cydevex.Voices;

namespace Cydevex.JukeDoX.Playback
{
    public class TextWalker
    {
        readonly ITextSplitter splitter;

        public TextWalker(string text, int index, ITextSplitter spl)
        {
            this.splitter = spl;
            this.OriginalText = text;
            this.List = new LinkedList<StringWithPosition>();

            // Blank text starts from a single empty piece at 0 instead of calling the splitter.
            if (string.IsNullOrWhiteSpace(text))
            {
                this.CurrentNode = this.List.AddFirst(new StringWithPosition("", 0));
            }
            else
            {
                // The first piece starts exactly at index rather than at a split point before it.
                this.CurrentNode = this.List.AddFirst(CreateForword(index));
            }
        }

        string OriginalText { get; }

        LinkedList<StringWithPosition> List { get; }

        LinkedListNode<StringWithPosition> CurrentNode { get; set; }

        /// <summary>
        /// The list always holds at least the constructor's node, so CurrentNode is set from the
        /// start.
        /// </summary>
        public StringWithPosition Current => this.CurrentNode.Value;

        public bool MoveNext()
        {
            if (!this.CanGetNext())
            {
                return false;
            }

            // A gap exists when there is no next node or it does not start where the current piece
            // ends; the new piece fills it from that end.
            if (!this.NextAvailable())
            {
                this.AddAfter(this.Current.NextStartIndex);
            }

            // After AddAfter the new node sits directly after CurrentNode, so this steps onto it.
            this.CurrentNode = this.CurrentNode.Next;

            return true;
        }

        public bool MovePrev()
        {
            if (!this.CanGetPrev())
            {
                return false;
            }

            // The backward counterpart: the new piece is split back from the current start and
            // inserted directly before CurrentNode.
            if (!this.PrevAvailable())
            {
                this.AddBefore(this.Current.StartIndex);
            }

            this.CurrentNode = this.CurrentNode.Previous;

            return true;
        }

        public bool MoveEnd()
        {
            // The final piece is built backward from the text end and may leave a gap before it,
            // which later moves fill.
            if (!this.EndAvailable())
            {
                this.AddEnd();
            }

            this.CurrentNode = this.List.Last;

            return true;
        }

        public bool MoveStart()
        {
            if (!this.StartAvailable())
            {
                this.AddStart();
            }

            this.CurrentNode = this.List.First;

            return true;
        }

        public void Seek(int length)
        {
            // length is a character offset; for example, in a 100-character text 30 is below 50
            // and seeks from the start, while 70 seeks from the end.
            var cen = this.OriginalText.Length / 2;

            if (length - cen < 0)
            {
                this.SeekFromStart(length);
            }
            else
            {
                this.SeekFromEnd(length);
            }

        }

        void SeekFromStart(int length)
        {
            this.MoveStart();

            do
            {
                // Stops on the containing piece; the StartIndex check also ends the walk for an
                // offset before the first piece, such as a negative one.
                if (this.Current.Contains(length)) return;
                if (this.Current.StartIndex > length) return;
            } while (this.MoveNext());
        }

        void SeekFromEnd(int length)
        {
            this.MoveEnd();

            do
            {
                // Walks back from the last piece until one contains the offset or ends before it.
                if (this.Current.Contains(length)) return;
                if (this.Current.NextStartIndex < length) return;
            } while (this.MovePrev());
        }

        /// <summary>
        /// The text is exhausted once the current piece ends at its length.
        /// </summary>
        bool CanGetNext() => this.Current.NextStartIndex < this.OriginalText.Length;

        bool NextAvailable()
        {
            var node = this.CurrentNode.Next;

            if (node == null)
            {
                return false;
            }

            // Adjacent only when the next node begins exactly where this one ends.
            return node.Value.StartIndex == this.Current.NextStartIndex;
        }

        bool CanGetPrev() => this.Current.StartIndex > 0;

        bool PrevAvailable()
        {
            var node = this.CurrentNode.Previous;

            if (node == null)
            {
                return false;
            }

            // Adjacent only when the previous node ends exactly where this one begins.
            return node.Value.NextStartIndex == this.Current.StartIndex;
        }

        bool EndAvailable() => this.List.Last.Value.NextStartIndex >= this.OriginalText.Length;

        bool StartAvailable() => this.List.First.Value.StartIndex == 0;

        private LinkedListNode<StringWithPosition> AddStart()
        {
            // Built forward from 0 and capped at the current first node's start, so it cannot
            // overlap that node.
            var start = this.CreateForword(0);
            return this.List.AddFirst(start);
        }

        private LinkedListNode<StringWithPosition> AddEnd()
        {
            var end = this.CreateBackword(this.OriginalText.Length);
            return this.List.AddLast(end);
        }

        private LinkedListNode<StringWithPosition> AddAfter(int textIndex)
        {
            var s = this.CreateForword(textIndex);
            return this.List.AddAfter(this.CurrentNode, s);
        }

        private LinkedListNode<StringWithPosition> AddBefore(int textIndex)
        {
            var s = this.CreateBackword(textIndex);

            return this.List.AddBefore(this.CurrentNode, s);
        }

        private StringWithPosition CreateForword(int startIndex)
        {
            // The bound relies on the list being in text order: the start of the nearest known
            // piece after startIndex, or the text end. For example, with a piece at 40 and
            // startIndex 10, the splitter gets at most 30 characters.
            var slice = this.List.FirstOrDefault(e => e.StartIndex > startIndex)?.StartIndex ?? this.OriginalText.Length;

            // The returned index is treated as absolute, so the piece length is it minus
            // startIndex.
            var length = splitter.GetNextIndex(OriginalText, startIndex, slice - startIndex) - startIndex;

            return new StringWithPosition(this.OriginalText.Substring(startIndex, length), startIndex);
        }

        private StringWithPosition CreateBackword(int endIndex)
        {
            // This is the backward counterpart. The splitter may reach back only as far as the
            // bound it is given, the end of the last known piece before endIndex.
            var slice = this.List.LastOrDefault(e => e.NextStartIndex < endIndex)?.NextStartIndex ?? 0;

            // For example, with endIndex 100 and the last earlier piece ending at 60, the splitter
            // may look back at most 40 characters; the piece then runs from the returned start to
            // endIndex.
            var start = splitter.GetPrevIndex(this.OriginalText, endIndex, endIndex - slice);
            var length = endIndex - start;

            return new StringWithPosition(this.OriginalText.Substring(start, length), start);
        }
    }

    /// <summary>
    /// A piece of the text with its start and exclusive end, which the walker compares between
    /// neighbouring nodes to detect gaps.
    /// </summary>
    public class StringWithPosition
    {
        public StringWithPosition(string text, int startIndex)
        {
            this.Text = text;
            this.StartIndex = startIndex;
            // Exclusive end; for example, "abc" starting at 5 gives 8, the expected start of the
            // next piece.
            this.NextStartIndex = startIndex + text.Length;
        }

        public string Text { get; private set; }

        public int StartIndex { get; private set; }

        public int NextStartIndex { get; private set; }

        public bool Contains(int length)
        {
            // Half-open test over StartIndex up to NextStartIndex, so an empty piece contains no
            // offset.
            var isStartOver = length >= this.StartIndex;
            var isEndUnder = length < this.NextStartIndex;

            return isStartOver && isEndUnder;
        }
    }
}
