/*
 * Implements IAppFolderService with every folder pointing at one new temporary folder. Each
 * instance therefore keeps a test's config and cache files apart from other tests.
 */
using Cydevex.JukeDoX;
using System;
using System.IO;

namespace Cydevex.Tests
{
    /// <summary>
    /// The program's folders, all in one new temporary folder.
    /// </summary>
    class TempAppFolders : IAppFolderService
    {
        public TempAppFolders()
        {
            this.ExeFolder = this.SystemFolder = this.UserRomingFolder = this.UserLocalFolder = this.TempFolder = NewFolder();
        }

        /// <summary>
        /// A GUID in N format under jdxtests gives each call a folder name of its own.
        /// </summary>
        public static string NewFolder() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "jdxtests", Guid.NewGuid().ToString("N"))).FullName;

        public string ExeFolder { get; }
        public string SystemFolder { get; }
        public string UserRomingFolder { get; }
        public string UserLocalFolder { get; }
        public string TempFolder { get; }
    }
}
