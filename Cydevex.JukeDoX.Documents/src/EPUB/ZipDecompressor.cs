/*
 * Opens zip archives read-only and lets callers open entries by name. Every Decompress call opens
 * a new file stream and archive, which belong to the returned ZipWrappter until it is disposed.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace Cydevex.JukeDoX.Documents.EPUB
{
    /// <summary>
    /// zip ファイルのパスを持ち、Decompress のたびに開き直す。
    /// </summary>
    class ZipDecompressor
    {
        private readonly string path;

        public ZipDecompressor(string path)
        {
            this.path = path;
        }

        public ZipWrappter Decompress()
        {
            // ZipArchive is created with leaveOpen false, so disposing it also closes the file
            // stream.
            return new ZipWrappter(new ZipArchive(File.OpenRead(this.path), ZipArchiveMode.Read));
        }
    }

    /// <summary>
    /// 開いた zip。エントリ名でストリームを開く。
    /// </summary>
    class ZipWrappter : IDisposable
    {
        private readonly ZipArchive archive;

        public ZipWrappter(ZipArchive archive)
        {
            this.archive = archive;
        }

        /// <summary>
        /// エントリがなければ FileNotFoundException。
        /// </summary>
        public Stream Open(string entryName)
        {
            var entry = this.archive.GetEntry(entryName);
            if (entry == null)
            {
                throw new FileNotFoundException(entryName);
            }
            // Entry streams should be disposed before the wrapper, because Dispose closes the
            // archive they read from.
            return entry.Open();
        }

        public void Dispose()
        {
            this.archive.Dispose();
        }
    }
}
