/*
 * Works out the program's folders once, at construction: the exe folder, the user's Documents
 * folder, and a JukeDoX subfolder under roaming app data, local app data and the temp path. Each
 * of the three subfolders is created if it is missing. Later reads only return the stored strings.
 */
using System;
using System.IO;

namespace Cydevex.JukeDoX
{
    /// <summary>
    /// プログラムのフォルダ。ユーザとテンポラリのフォルダは JukeDoX の子フォルダで、作成して返す。
    /// </summary>
    public class AppFolderService : IAppFolderService
    {
        private const string AppName = "JukeDoX";

        public AppFolderService()
        {
            this.ExeFolder = AppDomain.CurrentDomain.BaseDirectory;
            this.SystemFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            // CreateDirectory does nothing to a folder that already exists and returns its info;
            // FullName is its absolute path.
            this.UserRomingFolder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName)).FullName;
            this.UserLocalFolder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName)).FullName;
            this.TempFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), AppName)).FullName;
        }

        public string ExeFolder { get; }
        public string SystemFolder { get; }
        public string UserRomingFolder { get; }
        public string UserLocalFolder { get; }
        public string TempFolder { get; }
    }
}
