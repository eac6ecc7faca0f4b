/*
 * Acts as the paragraph cursor over a selected document range. The constructor collects, in
 * document order, the paragraphs from the range's From paragraph through its To paragraph.
 * Paragraph data is created through the factory on first access and cached per paragraph. MovePrev
 * clamps at 0, while MoveNext parks one past the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    public class SelectionData
    {
        readonly IParagraphDataFactory pFactory;

        public SelectionData(DocumentFile file, DocumentRange dr, IParagraphDataFactory pFact)
        {
            this.pFactory = pFact;
            // ToArray runs the lazy Init iterator once, so the flow document is walked only at
            // construction.
            Paragraphs = this.Init(file, dr).ToArray();
            Index = 0;
            Dict = new Dictionary<Paragraph, IParagraphData>();
        }

        IEnumerable<Paragraph> Init(DocumentFile file, DocumentRange dr)
        {
            // on turns true at From and false only after To is yielded, so From equal to To yields
            // one paragraph. A From not in the flow yields nothing, and a To before From leaves on
            // true up to the document's end.
            bool on = false;

            foreach (var p in file.Document.FlowDocumentSync.GetParagraphs())
            {
                if (p == dr.From.Paragraph) on = true;
                if (on) yield return p;
                if (p == dr.To.Paragraph) on = false;
            }
        }

        Paragraph[] Paragraphs { get; }
        int Index { get; set; }
        /// <summary>
        /// Keyed by paragraph, so returning to a paragraph reuses the same data instance instead of
        /// calling the factory again.
        /// </summary>
        Dictionary<Paragraph, IParagraphData> Dict { get; }

        public IParagraphData Current => this.Get();

        /// <summary>
        /// Returns null when there are no paragraphs, the cursor has run past the end or a seek
        /// missed the selection, so callers must handle a null Current.
        /// </summary>
        IParagraphData Get()
        {
            if (this.Paragraphs.Length < 1) return null;
            if (this.Index < 0 || this.Index >= this.Paragraphs.Length) return null;

            var c = this.Paragraphs[this.Index];

            if (!this.Dict.ContainsKey(c))
            {
                Add(c);
            }

            return this.Dict[c];
        }

        void Add(Paragraph p)
        {
            var data = pFactory.Cteate(p);
            this.Dict.Add(p, data);
        }

        public bool MoveNext()
        {
            var next = this.Index + 1;

            if (next >= this.Paragraphs.Length)
            {
                // Parks one past the end instead of on the last paragraph, so Current turns null;
                // for example, with 3 paragraphs Index becomes 3 and a following MovePrev brings
                // it back to 2.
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
            // Returns true even with no paragraphs; Index then becomes -1 and Current is null.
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
            // A paragraph outside the selection gives a null match and an index of -1, so Current
            // is null until the next move.
            var match = this.Paragraphs.FirstOrDefault(t => t == p);
            this.Index = Array.IndexOf(this.Paragraphs, match);
        }
    }
}
