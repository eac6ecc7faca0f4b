/*
 * Checks FileCreator's numbering of new and pasted text files. Each kind counts from 1, and a
 * number freed by deleting its file is handed out again.
 */
using Cydevex.JukeDoX.Documents;
using System.IO;
using Xunit;

namespace Cydevex.Tests
{
    public class FileCreatorTests
    {
        [Fact]
        public void NumbersNewAndPastedFilesFromTheFirstFreeNumber()
        {
            var creator = new FileCreator(new DocumentConfig(new TempAppFolders()));

            var first = creator.CreateNewFile();
            var second = creator.CreateNewFile();
            File.Delete(first);
            var pasted = creator.CreateNewFile("貼り付けた本文");

            Assert.Equal("新規文書2.txt", Path.GetFileName(second));
            // Deleting 新規文書1.txt frees number 1, so the next new file takes that same path instead
            // of number 3.
            Assert.Equal(first, creator.CreateNewFile());
            Assert.Equal("新規文書1.txt", Path.GetFileName(first));
            Assert.Equal("貼り付け文書1.txt", Path.GetFileName(pasted));
            Assert.Equal("貼り付けた本文", File.ReadAllText(pasted));
        }
    }
}
