/*
 * Serves the readable pieces of one whole paragraph, starting either at a caret offset or at the
 * paragraph start. A TextWalker splits the paragraph text with the given splitter and tracks the
 * position. Each piece becomes a TextToRead on first request and is cached. It holds the piece's
 * text, its chapter and file context strings and its document range.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.Voices;
using System.Collections.Generic;
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Playback
{
    public class ParagraphData : IParagraphData
    {
        private readonly Paragraph paragraph;
        private readonly string chapterContext;
        private readonly string fileContext;

        public ParagraphData(ParagraphOffset caret, string chapterContext, string fileContext, ITextSplitter spl)
        {
            this.paragraph = caret.Paragraph;
            this.chapterContext = chapterContext;
            this.fileContext = fileContext;
            // The caret's offset length is the starting index inside the paragraph, so reading
            // begins at the caret.
            this.Texts = new TextWalker(this.paragraph.GetText(), caret.OffsetText.Length, spl);
            this.Dictionary = new Dictionary<StringWithPosition, TextToRead>();
        }

        public ParagraphData(Paragraph p, string chapterContext, string fileContext, ITextSplitter spl)
        {
            this.paragraph = p;
            this.chapterContext = chapterContext;
            this.fileContext = fileContext;
            this.Texts = new TextWalker(p.GetText(), 0, spl);
            this.Dictionary = new Dictionary<StringWithPosition, TextToRead>();
        }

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

            var start = swp.StartIndex;
            var next = swp.NextStartIndex;

            // The context is the outer context plus the paragraph text before the piece. For the
            // text Hello. World. and a piece running from 7 to 13, both contexts gain Hello. with
            // its trailing space, and the range runs from offset 7 to offset 13.
            var chapterCon = chapterContext + text.Substring(0, start);
            var fileCon = fileContext + text.Substring(0, start);

            var from = new ParagraphOffset(this.paragraph, text.Substring(0, start));
            var to = new ParagraphOffset(this.paragraph, text.Substring(0, next));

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
            // Offsets and walker indices both count from the paragraph start here, so the offset
            // length is used directly.
            this.Texts.Seek(po.OffsetText.Length);
        }
    }
}
