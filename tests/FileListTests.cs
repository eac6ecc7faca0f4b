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
            var files = new[] { Create("a.txt"), Create("新規文書1.txt"), Create("b.docx") };
            files[1].IsTemp = true;
            files[2].IsEditting = true;
            var list = Path.Combine(dir, "list", "Default.jpl");

            new FileListWriter().Write(list, files, 1);
            var data = new FileListReader().GetItems(list);

            Assert.Equal(new[] { files[0].FilePath, files[2].FilePath }, data.Entries.Select(e => e.Path));
            Assert.Equal(new[] { false, true }, data.Entries.Select(e => e.SaveFlag));
            Assert.Equal(1, data.LastIndex);
            // a file gone since the list was saved is left out, and the last index still names b.docx
            File.Delete(files[0].FilePath);
            data = new FileListReader().GetItems(list);
            Assert.Equal(files[2].FilePath, data.Entries[data.LastIndex].Path);
        }
    }
}
