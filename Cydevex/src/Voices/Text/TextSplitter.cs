using Cydevex.JukeDoX.Voices;
using System;
using System.Collections.Generic;

namespace Cydevex.Voices.Text
{
    /// <summary>
    /// 読み上げ用にテキストを分割するクラスです。
    /// A piece ends after a sentence end, else after the last comma, within the maximum length;
    /// with neither it is cut at the maximum length.
    /// </summary>
    public class TextSplitter : ITextSplitter
    {
        private readonly ITextSplitterImpl sentence = new MarkSplitterImpl("。．.！!？?\n");
        private readonly ITextSplitterImpl comma = new MarkSplitterImpl("、，,");

        public TextSplitter() : this(200)
        {
        }

        public TextSplitter(int maxLength)
        {
            this.MaxLength = maxLength;
        }

        /// <summary>
        /// 1つの断片の最大文字数
        /// </summary>
        public int MaxLength { get; }

        public IEnumerable<string> Split(string text)
        {
            var index = 0;
            while (index < text.Length)
            {
                var next = this.GetNextIndex(text, index, this.MaxLength);
                yield return text.Substring(index, next - index);
                index = next;
            }
        }

        public int GetNextIndex(string text, int startIndex, int maxLength)
        {
            var len = Math.Min(maxLength, this.MaxLength);
            var end = this.sentence.GetMinIndex(text, startIndex, len);
            if (end != -1) return end;
            // The rest of the text fits: it is the last piece.
            if (startIndex + len >= text.Length) return text.Length;
            end = this.comma.GetMaxIndex(text, startIndex, len);
            if (end != -1) return end;
            return startIndex + len;
        }

        public int GetPrevIndex(string text, int endIndex, int maxLength)
        {
            var len = Math.Min(maxLength, this.MaxLength);
            // Starts lie from the lowest start to endIndex - 1, so the piece is never empty.
            var lowest = Math.Max(0, endIndex - len);
            var start = this.sentence.GetMaxIndex(text, lowest - 1, endIndex - lowest);
            if (start != -1) return start;
            if (lowest == 0) return 0;
            start = this.comma.GetMinIndex(text, lowest - 1, endIndex - lowest);
            if (start != -1) return start;
            return lowest;
        }
    }

    /// <summary>
    /// Finds the indexes just after one of the marks, from startIndex + 1 to startIndex + len:
    /// the first of them (GetMinIndex) or the last (GetMaxIndex), or -1 when there is none.
    /// </summary>
    class MarkSplitterImpl : ITextSplitterImpl
    {
        private readonly string marks;

        public MarkSplitterImpl(string marks)
        {
            this.marks = marks;
        }

        public int GetMinIndex(string text, int startIndex, int len)
        {
            var last = Math.Min(startIndex + len, text.Length);
            for (var i = Math.Max(startIndex + 1, 1); i <= last; i++)
            {
                if (this.marks.IndexOf(text[i - 1]) != -1) return i;
            }
            return -1;
        }

        public int GetMaxIndex(string text, int startIndex, int len)
        {
            var first = Math.Max(startIndex + 1, 1);
            for (var i = Math.Min(startIndex + len, text.Length); i >= first; i--)
            {
                if (this.marks.IndexOf(text[i - 1]) != -1) return i;
            }
            return -1;
        }
    }
}
