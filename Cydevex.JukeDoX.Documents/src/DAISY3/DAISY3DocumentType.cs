/*
 * Recognizes DAISY3 input: an existing .opf file that the OPF version detector reports as OEBPS12,
 * or an existing directory holding an .opf file.
 */
using System;
using System.IO;
using System.Linq;
using Cydevex.JukeDoX.Documents.EBook;
using Cydevex.JukeDoX.Documents.Reader;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    public class DAISY3DocumentType : IDocumentType
    {
        public string Name { get; } = "DAISY3";

        public string Description { get; } = "DAISY3文書";

        public string[] Extensions { get; } = new[] { ".opf" };

        public string Filter { get; } = @"DAISY3文書 (*.opf)|*.opf";

        public bool IsSupported(string path)
        {
            if (File.Exists(path))
            {
                // The extension is compared ignoring case, and the detector runs only for files
                // that exist.
                return System.IO.Path.GetExtension(path).EndsWith(".opf", StringComparison.InvariantCultureIgnoreCase)
                    && OPFVerDetector.Detect(path) == OPFVer.OEBPS12;
            }
            else if (Directory.Exists(path))
            {
                return IsSupportedDirectory(path);
            }
            return false;
        }

        private bool IsSupportedDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }
            var d = new DirectoryInfo(path);
            // Only files directly in the folder count. Subfolders are not searched, and the OPF
            // version is not checked here.
            return d.EnumerateFiles().Any(f => f.Name.EndsWith(".opf", StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
