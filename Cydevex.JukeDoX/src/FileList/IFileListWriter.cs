/*
 * Writes a sequence of document files to a path, together with an int index.
 */
using System.Collections.Generic;

namespace Cydevex.JukeDoX.FileList
{
    public interface IFileListWriter
    {
        void Write(string path, IEnumerable<DocumentFile> fl, int index);
    }
}
