/*
 * Picks a document writer for a save path, offering docx and plain text. The file dialog filter,
 * GetDocumentTypes and Select all list docx first, then text.
 */
using Cydevex.JukeDoX.Documents.OpenXML.Word;
using Cydevex.JukeDoX.Documents.Texts.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.JukeDoX.Documents.Writer;

namespace Cydevex.JukeDoX.Documents
{
    public class WriterSelector
    {
        private readonly ISaveDocumentType docx;
        private readonly ISaveDocumentType text;


        public WriterSelector()
        {
            this.docx = new DocxSaveDocumentType();
            this.text = new TextSaveDocumentType();

            // Each filter entry pairs a type's description with its extensions joined by ";".
            this.Filter = new Tuple<string, string>[]
            {
                Tuple.Create(this.docx.Description, string.Join(";", this.docx.Extensions)),
                Tuple.Create(this.text.Description, string.Join(";", this.text.Extensions)),
            };

        }

        public Tuple<string, string>[] Filter { get; }

        /// <summary>
        /// Yields the same two type instances on every call, docx first.
        /// </summary>
        public IEnumerable<ISaveDocumentType> GetDocumentTypes()
        {
            yield return this.docx;
            yield return this.text;
        }

        /// <summary>
        /// Docx is checked first. A path neither type supports gives null. Each call returns a new
        /// writer.
        /// </summary>
        public IDocumentWriter Select(string path)
        {
            if (this.docx.IsSupported(path)) return new DocxWriter();
            if (this.text.IsSupported(path)) return new TextWriter();
            return null;
        }

    }
}
