/*
 * Describes the EPUB2 format for file dialogs and decides whether a path is EPUB2: the extension
 * must match .epub ignoring case, and then the file's version check decides.
 */
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.Reader;
using System;
using System.IO;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    public class EPUB2DocumentType : IDocumentType
    {
        public string Name { get; } = "EPUB2";

        public string Description { get; } = "EPUB2電子書籍";

        public string[] Extensions { get; } = new[] { ".epub" };

        public string Filter { get; } = "EPUB2電子書籍 (*.epub)|*.epub";

        public bool IsSupported(string path)
        {
            var ext = Path.GetExtension(path);

            foreach (var item in this.Extensions)
            {
                if (ext.EndsWith(item, StringComparison.InvariantCultureIgnoreCase))
                {
                    // An extension match alone never accepts the file; an .epub that IsVer2
                    // rejects is refused.
                    return EPUBVersionChecker.IsVer2(path);
                }
            }

            return false;
        }
    }
}
