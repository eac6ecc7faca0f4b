/*
 * Decides whether a path points to a DAISY 2 book. A file path qualifies only when its file name
 * is ncc.html, and a folder path qualifies when a file directly inside it has that name. Both
 * checks ignore case, and any other path, including one that does not exist, is rejected.
 */
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.IO;
using System;
using System.IO;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    public class DAISY2DocumentType : IDocumentType
    {
        public bool IsSupported(string path)
        {
            if (File.Exists(path))
            {
                var fileName = Path.GetFileName(path);
                if (fileName.Equals(ncc, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (Directory.Exists(path))
            {
               
                if (!Directory.Exists(path)) return false;
                var d = new DirectoryInfo(path);
                // EnumerateFiles looks only at the top level of the folder, so an ncc.html inside
                // a subfolder is not found.
                return d.EnumerateFiles().Any(f => f.Name.Equals(ncc, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                return false;
            }
        }

        static string ncc = "ncc.html";

        public string Name { get; } = "DAISY2";

        public string Description { get; } = "DAISY2文書(ncc.html)";

        public string[] Extensions { get; } = { ".html" };

        public string Filter { get; } = "DAISY2文書 (ncc.html)|ncc.html";
    }
}
