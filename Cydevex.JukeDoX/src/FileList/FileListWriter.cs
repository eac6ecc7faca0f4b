/*
 * Saves the document list in the format FileListReader parses: a "#index" header, then one line
 * per non-temporary file, written as UTF-8 over any existing file. DocumentFileComposer builds
 * each line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Cydevex.JukeDoX.FileList
{
    public class FileListWriter : IFileListWriter
    {
        private readonly DocumentFileComposer composer;
        public FileListWriter()
        {
            this.composer = new DocumentFileComposer();
        }

        public void Write(string path, IEnumerable<DocumentFile> fl, int index)
        {
            var di = Path.GetDirectoryName(path);
            // A path with no directory part, such as a bare file name, writes nothing.
            if (string.IsNullOrEmpty(di))
            {
                return;
            }

            Directory.CreateDirectory(di);

            using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                string lastIndex = string.Format("#{0}", index.ToString());
                writer.WriteLine(lastIndex);

                foreach (var loadFile in fl.Where(f => f.IsTemp == false))
                {
                    writer.WriteLine(this.composer.Compose(loadFile));
                }

                writer.Flush();
            }

        }


    }

    class DocumentFileComposer
    {
        public string Compose(DocumentFile f)
        {
            // The field order matches what FileListReader splits: name, path, flag. Name and path
            // are quoted, so a comma in them stays in the field.
            return string.Format("\"{0}\",\"{1}\",{2}", f.FileName, f.FilePath, f.IsEditting.ToString());
        }
    }
}
