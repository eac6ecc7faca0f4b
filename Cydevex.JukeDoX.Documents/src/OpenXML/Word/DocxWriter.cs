/*
 * Saves chapters, properties and ruby information as a .docx file by building a DocxSaveBuilder
 * for each call and awaiting its save. IsDocx tests a path against the extensions of the
 * DocxDocumentType created in the constructor.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.OpenXML.Word.Writer;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Word;
using Cydevex.JukeDoX.Documents.Writer;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.OpenXML.Word
{
    public class DocxWriter : IDocumentWriter
    {
        readonly DocxDocumentType t;
        public DocxWriter()
        {
            t = new DocxDocumentType();
        }

        /// <summary>
        /// IDocumentWriter implementation
        /// </summary>
        public async Task Save(string path, ChapterTree chapters, IList<Property> props, IList<RubyInfo> rubies, string origpath)
        {
            var builder = new DocxSaveBuilder(path, chapters, props, rubies);
            // The returned task completes only after the builder has finished writing the file.
            await builder.Save();
        }

        bool IsDocx(string origpath)
        {
            return t.IsSupported(origpath);
        }
    }
}
