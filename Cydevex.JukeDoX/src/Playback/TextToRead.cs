/*
 * Immutable segment handed from a playback context to synthesis, carrying its chapter and file
 * context strings and the DocumentRange it was taken from; Contains checks whether a paragraph
 * offset's text pointer falls inside that range.
 */
using Cydevex.JukeDoX.Documents;
using System;
using System.Linq;

namespace Cydevex.JukeDoX.Playback
{
    public class TextToRead
    {
        public TextToRead(string text, string fromChapter, string fromFile, DocumentRange dr)
        {
            this.Text = text;
            this.FromChapterContext = fromChapter;
            this.FromFileContext = fromFile;
            this.DocumentRange = dr;
        }

        public string Text { get; }

        public string FromChapterContext { get; }

        public string FromFileContext { get; }

        public DocumentRange DocumentRange { get; }

        public bool Contains(ParagraphOffset po)
        {
            var dr = DocumentRange.GetTextRange();
            var tp = po.GetTextPointer();
            return dr.Contains(tp);

        }
    }
}
