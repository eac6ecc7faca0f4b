/*
 * Describes the e-mail input type and accepts a path when its extension ends with .eml, ignoring
 * case.
 */
using Cydevex.JukeDoX.Documents.Reader;
using System;
using System.IO;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.Texts.EML
{
    public class EMLDocumentType : IDocumentType
    {
        public string Name { get; } = "EML";

        public string Description { get; } = "電子メール";

        public string[] Extensions { get; } = new[] { ".eml" };

        public string Filter { get; } = "電子メール (*.eml)|*.eml";

        public bool IsSupported(string path)
        {
            var ext = Path.GetExtension(path);
            return this.Extensions.Any(e => ext.EndsWith(e, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
