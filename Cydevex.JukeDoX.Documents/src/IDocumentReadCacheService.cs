using System;
using System.IO;

namespace Cydevex.JukeDoX.Documents
{
    /// <summary>
    /// Copies source files into a copy folder and hands back the new paths. Images written from
    /// streams come back as a Uri.
    /// </summary>
    public interface IDocumentReadCacheService
    {
        /// <summary>
        /// get child folder of copy folder
        /// </summary>
        string GetCopyFolder();

        /// <summary>
        /// copy given file to copy folder and return it's path
        /// </summary>
        string CopyFile(string filepath);

        /// <summary>
        /// copy given file to copy folder and return it's path
        /// </summary>
        string CopyFile(string relPath,
                string origFolder,
                string copyFolder);

        /// <summary>
        /// write image by stream for cache
        /// </summary>
        Uri WriteImageCache(Stream imageSourceStream);

    }
}
