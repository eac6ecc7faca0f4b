/*
 * Serves the readable pieces of one paragraph, limited to a selected document range. The paragraph
 * text is cut down to the part inside the range and walked from its start. SelectionOffset turns
 * walker indices back into paragraph indices when ranges and context strings are built. Each
 * piece's TextToRead is built on first request and cached, keyed by the walker's current piece.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.Voices;
using System.Collections.Generic;
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Playback
{
    public class LimitedParagraphData : IParagraphData
    {
        private readonly Paragraph paragraph;
        private readonly DocumentRange range;
        private readonly string chapterContext;
        private readonly string fileContext;

        public LimitedParagraphData(Paragraph p, DocumentRange dr, string chapterContext, string fileContext, ITextSplitter spl)
        {
            this.paragraph = p;
            this.range = dr;
            this.chapterContext = chapterContext;
            this.fileContext = fileContext;
            this.SelectionOffset = this.GetSelectionOffset(p, dr);
            this.Texts = Init(p, dr, spl);
            this.Dictionary = new Dictionary<StringWithPosition, TextToRead>();
        }

        private int GetSelectionOffset(Paragraph p, DocumentRange dr)
        {
            // Only the paragraph where the selection starts is shifted; a paragraph after it is
            // read from offset 0.
            if (p == dr.From.Paragraph)
            {
                return dr.From.OffsetText.Length;
            }
            else
            {
                return 0;
            }
        }

        private TextWalker Init(Paragraph p, DocumentRange dr, ITextSplitter spl)
        {
            var fullText = p.GetText();

            // The end is cut before the start because To's offset counts from the paragraph start.
            // With text abcdefgh, From after 2 characters and To after 6, cutting the end gives
            // abcdef and then the start gives cdef. Cutting the start first would give cdefgh, and
            // a 6-character cut would then keep gh as well.
            if (p == dr.To.Paragraph)
            {
                fullText = fullText.Substring(0, dr.To.OffsetText.Length);
            }

            if (p == dr.From.Paragraph)
            {
                fullText = fullText.Substring(dr.From.OffsetText.Length);
            }


            return new TextWalker(fullText, 0, spl);
        }

        /// <summary>
        /// 選択開始位置からの文字数
        /// </summary>
        private int SelectionOffset { get; set; }

        private TextWalker Texts { get; }

        private Dictionary<StringWithPosition, TextToRead> Dictionary { get; }

        public TextToRead Current { get { return this.Get(); } }

        private TextToRead Get()
        {
            var key = this.Texts.Current;

            if (!this.Dictionary.ContainsKey(key))
            {
                this.Add(key);
            }

            return this.Dictionary[key];
        }

        private void Add(StringWithPosition swp)
        {
            var text = this.paragraph.GetText();

            // Adding the offset maps walker indices back onto the full paragraph. In the example
            // above, a piece from walker index 1 to 3 maps to 3 to 5, so beforeStart is abc.
            var start = swp.StartIndex + this.SelectionOffset;
            var next = swp.NextStartIndex + this.SelectionOffset;

            var beforeStart = text.Substring(0, start);
            var beforeNext = text.Substring(0, next);

            // Both context strings are the outer context plus the paragraph text before the piece,
            // and that text includes the part before the selection.
            var chapterCon = chapterContext + beforeStart;
            var fileCon = fileContext + beforeStart;

            var from = new ParagraphOffset(this.paragraph, beforeStart);
            var to = new ParagraphOffset(this.paragraph, beforeNext);

            var dr = new DocumentRange(from, to);

            var value = new TextToRead(
                swp.Text,
                chapterCon,
                fileCon,
                dr);

            this.Dictionary.Add(swp, value);
        }

        public bool MoveNext()
        {
            return this.Texts.MoveNext();
        }

        public bool MovePrev()
        {
            return this.Texts.MovePrev();
        }

        public bool MoveEnd()
        {
            return this.Texts.MoveEnd();
        }

        public bool MoveStart()
        {
            return this.Texts.MoveStart();
        }

        public void Seek(ParagraphOffset po)
        {
            // The offset counts from the paragraph start and the walker from the selection start.
            this.Texts.Seek(po.OffsetText.Length - this.SelectionOffset);
        }
    }
}
