/*
 * Describes the EPUB3 document type for file dialogs and accepts a path only when its extension
 * matches and the EPUB version check passes.
 */
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.Reader;
using System;

namespace Cydevex.JukeDoX.Documents.EPUB3
{

    public class EPUB3DocumentType : IDocumentType
    {

        public string Name { get; } = "EPUB3";

        public string Description { get; } = "EPUB3電子書籍";

        public string[] Extensions { get; } = new string[] { ".epub" };

        public string Filter { get; } = "EPUB3電子書籍 (*.epub)|*.epub";


        public bool IsSupported(string path)
        {
            string ext = System.IO.Path.GetExtension(path);
            foreach (var extend in Extensions)
            {
                // GetExtension keeps the dot, so "book.EPUB" gives ".EPUB", which matches ".epub"
                // under the case-insensitive comparison.
                if (ext.EndsWith(extend, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The first matching extension decides, and the answer then comes from the
                    // version check alone.
                    return EPUBVersionChecker.IsVer3(path);
                }
            }
            return false;
        }
    }
}
