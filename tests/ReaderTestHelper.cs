/*
 * Supplies the reader tests with what the program normally provides: a read cache backed by a new
 * TempAppFolders, new temporary folders and a synchronous Read. It also holds writers that lay out
 * plain files or a zip.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.Reader;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace Cydevex.Tests
{
    /// <summary>
    /// What the program hands the readers (its folders and read-cache service), a fresh folder
    /// for each test's files, and a zip writer for the EPUB tests.
    /// </summary>
    static class ReaderTestHelper
    {
        public static IDocumentReadCacheService Cache() => new DocumentReadCacheService(new TempAppFolders());

        public static string NewFolder() => TempAppFolders.NewFolder();

        /// <summary>
        /// Blocks on Result, so a failure shows up wrapped in an AggregateException rather than as
        /// the reader's own exception.
        /// </summary>
        public static DocumentPackage Read(IDocumentReader reader) => reader.Read(CancellationToken.None).Result;

        public static void WriteFiles(string folder, params (string Name, string Text)[] files)
        {
            foreach (var f in files)
            {
                var path = Path.Combine(folder, f.Name);
                // The parent folder is created first, so names that contain subfolders can be
                // written.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, f.Text);
            }
        }

        public static string WriteZip(string path, params (string Name, string Text)[] files)
        {
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var f in files)
                {
                    // Each entry is written as UTF-8 without a BOM. Disposing the writer closes
                    // the entry before the next one is created, since create mode allows only one
                    // open entry at a time.
                    using (var w = new StreamWriter(zip.CreateEntry(f.Name).Open(), new UTF8Encoding(false)))
                    {
                        w.Write(f.Text);
                    }
                }
            }
            return path;
        }
    }
}
