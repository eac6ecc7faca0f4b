using Cydevex.JukeDoX.FileList;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class FileListTests
    {
        [Fact]
        public void WrittenListReadsBackWithoutTemporaryFiles()
        {
            var dir = TempAppFolders.NewFolder();
            DocumentFile Create(string name)
            {
                File.WriteAllText(Path.Combine(dir, name), "本文");
                return new DocumentFile(Path.Combine(dir, name));
            }
            // a DAISY book opened by its folder is kept as a folder
            var daisy = new DocumentFile(Directory.CreateDirectory(Path.Combine(dir, "daisy")).FullName);
            var files = new[] { Create("a.txt"), Create("新規文書1.txt"), daisy, Create("b.docx") };
            files[1].IsTemp = true;
            files[3].IsEditting = true;
            var list = Path.Combine(dir, "list", "Default.jpl");

            new FileListWriter().Write(list, files, 2);
            var data = new FileListReader().GetItems(list);

            Assert.Equal(new[] { files[0].FilePath, daisy.FilePath, files[3].FilePath }, data.Entries.Select(e => e.Path));
            Assert.Equal(new[] { false, false, true }, data.Entries.Select(e => e.SaveFlag));
            Assert.Equal(2, data.LastIndex);
            // a file gone since the list was saved is left out, and the last index still names b.docx
            File.Delete(files[0].FilePath);
            data = new FileListReader().GetItems(list);
            Assert.Equal(files[3].FilePath, data.Entries[data.LastIndex].Path);
            // a comma in the folder or the file name stays in the path
            var comma = Create(Path.Combine(Directory.CreateDirectory(Path.Combine(dir, "x,y")).Name, "c,d.txt"));
            new FileListWriter().Write(list, new[] { comma }, 0);
            Assert.Equal(comma.FilePath, new FileListReader().GetItems(list).Entries.Single().Path);
        }
    }
}
