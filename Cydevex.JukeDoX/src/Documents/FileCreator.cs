/*
 * Creates empty or prefilled text files in the configured new-document folder, creating the folder
 * when it is missing, and returns their full paths. Names are numbered from 1, and the first
 * number with no existing file is used.
 */
using System.IO;

namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// ファイルのパスを生成するクラス
  /// </summary>
  public class FileCreator
  {
    public FileCreator(IDocumentConfig conf)
    {
      this.conf = conf;
    }

    /// <summary>
    /// 文書ファイルのパスを返す
    /// </summary>
    /// <returns></returns>
    public string CreateNewFile()
    {
      // CreateDirectory does nothing when the folder already exists, and FullName gives an
      // absolute base for the new path.
      DirectoryInfo di = Directory.CreateDirectory(conf.NewFileFolder);

      string newFilePath = GetNewPath(di.FullName);
      using (StreamWriter sw = File.CreateText(newFilePath))
      {
        sw.Write(string.Empty);
      }
      return newFilePath;
    }

    public string CreateNewFile(string initialText)
    {
      DirectoryInfo di = Directory.CreateDirectory(conf.NewFileFolder);

      string newFilePath = GetPastePath(di.FullName);
      using (StreamWriter sw = File.CreateText(newFilePath))
      {
        sw.Write(initialText);
      }
      return newFilePath;
    }

    private string GetNewPath(string directory)
    {
      // Example: with files numbered 1 and 2 present, the checks for 1 and 2 find files, the check
      // for 3 does not, and path 3 is returned.
      int index = 1;
      bool FileExist;
      string fileName,filePath;
      do
      {
        fileName = string.Format("新規文書{0}.txt" , index);
        filePath = Path.Combine(directory,fileName);
        FileExist = File.Exists(filePath);
        index++;
      } while (FileExist);

      return filePath;
    }

    private string GetPastePath(string directory)
    {
      // Uses the same numbering as GetNewPath, with a separate name prefix for pasted text.
      int index = 1;
      bool FileExist;
      string fileName , filePath;
      do
      {
        fileName = string.Format("貼り付け文書{0}.txt", index);
        filePath = Path.Combine(directory,fileName);
        FileExist = File.Exists(filePath);
        index++;
      } while (FileExist);

      return filePath;
    }

    private IDocumentConfig conf;
  }
}
