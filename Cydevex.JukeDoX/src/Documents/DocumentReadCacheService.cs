/*
 * Keeps working copies under TempFolder/readcache: copies of files being read go under copy, and
 * images written from streams go under image. Each call makes a fresh GUID name, so an earlier
 * copy is never overwritten by a later one. Nothing in this class deletes them.
 */
using System;
using System.IO;

namespace Cydevex.JukeDoX.Documents
{
    /// <summary>
    /// 読み込むファイルの写しと画像のキャッシュを、テンポラリ フォルダの下に置く。
    /// 写しは copy の、画像は image の下に、呼ばれるたびに新しい名前で作る。
    /// </summary>
    public class DocumentReadCacheService : IDocumentReadCacheService
    {
        /// <summary>
        /// The roots are only computed here; the folders are created when first used.
        /// </summary>
        private readonly string copyRoot;
        private readonly string imageRoot;

        public DocumentReadCacheService(IAppFolderService appfolder)
        {
            this.copyRoot = Path.Combine(appfolder.TempFolder, "readcache", "copy");
            this.imageRoot = Path.Combine(appfolder.TempFolder, "readcache", "image");
        }

        public string GetCopyFolder()
        {
            // "N" gives 32 hex digits without hyphens, and CreateDirectory also creates the
            // missing readcache and copy parents.
            return Directory.CreateDirectory(Path.Combine(this.copyRoot, Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// 新しい子フォルダに同じ名前で写す。
        /// </summary>
        public string CopyFile(string filepath)
        {
            var dest = Path.Combine(this.GetCopyFolder(), Path.GetFileName(filepath));
            // The target folder is always new, so the overwrite flag only matters if the same name
            // is copied into it twice.
            File.Copy(filepath, dest, true);
            return dest;
        }

        /// <summary>
        /// origFolder/relPath を copyFolder/relPath に写す。元がなければ null。
        /// </summary>
        public string CopyFile(string relPath, string origFolder, string copyFolder)
        {
            // relPath may hold subfolders: "img/a.png" from D goes to copyFolder/img/a.png, and
            // the img folder is created first.
            var src = Path.Combine(origFolder, relPath);
            if (!File.Exists(src))
            {
                return null;
            }
            var dest = Path.Combine(copyFolder, relPath);
            Directory.CreateDirectory(Path.GetDirectoryName(dest));
            File.Copy(src, dest, true);
            return dest;
        }

        public Uri WriteImageCache(Stream imageSourceStream)
        {
            Directory.CreateDirectory(this.imageRoot);
            // The cached image file is named by its GUID alone and has no extension.
            var path = Path.Combine(this.imageRoot, Guid.NewGuid().ToString("N"));
            using (var file = File.Create(path))
            {
                imageSourceStream.CopyTo(file);
            }
            // An absolute path gives a file URI.
            return new Uri(path);
        }
    }
}
