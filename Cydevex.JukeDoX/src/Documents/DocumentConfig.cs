/*
 * Builds the fixed document and playlist settings from the application's user roaming folder: the
 * default playlist path, the playlist extension, the save-dialog filter and the folder where new
 * documents are created.
 */
using System.IO;

namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// ドキュメント用の設定クラス。
  /// </summary>
  public class DocumentConfig : IDocumentConfig
  {
    public DocumentConfig(IAppFolderService appfolder)
    {
      this.DefaultPlayListName = "Default.jpl";
      this.DefaultPlayListPath = Path.Combine(appfolder.UserRomingFolder,this.DefaultPlayListName);
      this.PlayListDescription = "JukeDoXプレイリストファイル";
      this.PlayListExtension = ".jpl";
      // The filter has the "text|pattern" form that file dialogs read; with the ".jpl" extension,
      // the pattern half becomes "*.jpl".
      this.PlayListFilter = string.Format(" ({0} {1})|*{2}",this.PlayListDescription,this.PlayListExtension,this.PlayListExtension);
      this.NewFileFolder = Path.Combine(appfolder.UserRomingFolder, "newdoc");
    }
    public string DefaultPlayListName
    {get;set;}
    public string DefaultPlayListPath
    {get;set;}
    public string PlayListExtension
    {get;set;}
    public string PlayListDescription
    {get;}
    public string PlayListFilter
    {get;set;}
    public string NewFileFolder
    { get; set; }
  }
}
