/*
 * Keeps a cursor over one chapter's paragraphs and builds one paragraph data object per paragraph
 * through the factory, only on first request. Each object is cached, so a revisited paragraph
 * returns the same object with its state. The index runs from 0 up to the paragraph count, where
 * the count itself means past the end; Current yields null whenever the index lies outside the
 * array.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Playback
{
    public class ChapterData
    {
        private readonly IParagraphDataFactory pFactory;

        public ChapterData(JDXChapter chapter, IParagraphDataFactory pFact)
        {
            this.pFactory = pFact;
            // The paragraphs are copied to an array once, so later changes to the chapter's list
            // do not shift this cursor.
            this.Paragraphs = chapter.ChapterSync.Paragraphs.ToArray();
            this.Index = 0;
            this.Dict = new Dictionary<Paragraph, IParagraphData>();
        }

        private Paragraph[] Paragraphs { get; }

        private int Index { get; set; }

        private Dictionary<Paragraph, IParagraphData> Dict { get; }

        public IParagraphData Current { get { return this.Get(); } }

        private IParagraphData Get()
        {
            // Null for an empty chapter, for a cursor parked past the end, and after a seek to a
            // paragraph not in this chapter.
            if (this.Paragraphs.Length < 1) { return null; }

            if (this.Index < 0 || this.Index >= this.Paragraphs.Length)
            {
                return null;
            }

            var paragraph = this.Paragraphs[this.Index];

            if (!this.Dict.ContainsKey(paragraph))
            {
                this.Add(paragraph);
            }

            return this.Dict[paragraph];
        }

        private void Add(Paragraph p)
        {
            var d = this.pFactory.Cteate(p);
            this.Dict.Add(p, d);
        }

        public bool MoveNext()
        {
            var next = this.Index + 1;

            // Stepping past the last paragraph parks the index at Length, not Length-1. With 3
            // paragraphs at index 2, MoveNext sets 3 and returns false, and a following MovePrev
            // lands back on 2.
            if (next >= this.Paragraphs.Length)
            {
                this.Index = this.Paragraphs.Length;
                return false;
            }
            else
            {
                this.Index = next;
                return true;
            }
        }

        public bool MovePrev()
        {
            var prev = this.Index - 1;

            // Going before the first paragraph clamps to 0 rather than parking at -1, so MovePrev
            // from 0 leaves Current on the first paragraph.
            if (prev < 0)
            {
                this.Index = 0;
                return false;
            }
            else
            {
                this.Index = prev;
                return true;
            }
        }

        public bool MoveEnd()
        {
            // For an empty chapter this sets -1 and still returns true; Current then gives null.
            this.Index = this.Paragraphs.Length - 1;
            return true;
        }

        public bool MoveStart()
        {
            this.Index = 0;
            return true;
        }

        public void Seek(Paragraph p)
        {
            // If p is absent, match is null and IndexOf returns -1, which Get treats as out of
            // range.
            var match = this.Paragraphs.FirstOrDefault(t => t == p);
            this.Index = Array.IndexOf(this.Paragraphs, match);
        }
    }
}
