/*
 * Describes the Word input type. IsSupported returns true as soon as one listed extension matches
 * the end of the path's extension, ignoring case, and false when none does.
 */
using System;
using System.IO;
using Cydevex.JukeDoX.Documents.Reader;

namespace Cydevex.JukeDoX.Documents.Word
{
    /// <summary>
    /// Word文書の読み取りに利用するプレゼンター
    /// </summary>
    public class DocxDocumentType : IDocumentType
    {
        public string Name { get; } = "Word";

        public string Description { get; } = "Word文書";

        public string[] Extensions { get; } = new[] { ".docx" };

        public string Filter { get; } = "Word文書 (*.docx)|*.docx";

        public bool IsSupported(string path)
        {
            var ext = Path.GetExtension(path);

            foreach (var item in this.Extensions)
            {
                if (ext.EndsWith(item, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
