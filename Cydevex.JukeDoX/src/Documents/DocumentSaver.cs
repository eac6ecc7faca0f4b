/*
 * Saves a document either to its current path or to a path chosen in a save dialog. Both methods
 * pick a writer by file path, write the view's edits back into the chapters, copy the chapter tree
 * into a save model, and hand it to the writer with the properties and rubies. The dirty snapshot
 * is reset only after the write completes. A null result means nothing was saved, because the
 * dialog returned no path or no writer matched the path.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.FileList;
using System.Linq;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// 文書の保存処理を実行する
  /// </summary>
  class DocumentSaver
  {
    public DocumentSaver(WriterSelector ws , ISaveDocumentDialogService dialog)
    {
      this.writeSelector = ws;
      this.dialog = dialog;
    }

    /// <summary>
    /// 文書を同じファイルパスに保存する
    /// </summary>
    /// <returns>保存に成功したらファイルパス、それ以外はnull</returns>
    public async Task<string> Overwrite(DocumentFile d)
    {
      // A path with no matching writer ends the save before any data is prepared.
      var writer = writeSelector.Select(d.FilePath);
      if ( writer == null)
      {
        return null;
      }

      var saveData = PrepareData(d.Document);

      // クラスから文書ファイルに保存する
      await writer.Save(d.FilePath, saveData , d.Document.Properties ,d.Document.Rubies , d.FilePath);
      // The reset comes after the await, so a write that throws leaves the document dirty.
      d.Document.ResetOrigText();
      return d.FilePath;
    }

    /// <summary>
    /// 文書に新しいファイルに保存する
    /// </summary>
    /// <returns>保存できたらファイルパス、それ以外はnull</returns>
    public async Task<string> CreateNew(DocumentFile d)
    {
      string savepath = dialog.ShowSaveDocument(d.FilePath);
      if (savepath == null)
      {
        return null;
      }

      var writer = writeSelector.Select(savepath);
      if (writer == null)
      {
        return null;
      }

      var saveData = PrepareData(d.Document);

      // クラスから文書ファイルに保存する
      await writer.Save(savepath, saveData, d.Document.Properties, d.Document.Rubies, d.FilePath);
      d.Document.ResetOrigText();
      return savepath;
    }

    private ChapterTree PrepareData(DocumentData d)
    {
      // Writes pending view edits into the chapters before they are copied.
      d.FlowDocumentSync.Save();
      
      var chapterTree = d.ChapterTree;
      // The root keeps only the tree's name; its children are converted recursively, keeping their
      // order and levels.
      ChapterTree root = new ChapterTree() { Name = chapterTree.Name };
      foreach (var item in chapterTree.Children)
      {
        root.Children.Add(ConvertChapter(item));
      }
      return root;
    }

    private DocumentChapter ConvertChapter(ChapterList.JDXChapter c)
    {
      // A chapter without a section or a table gets null for that part; the two flags come from
      // the chapter's own IsSectionChapter and IsTableChapter.
      var chp = new DocumentChapter()
      {
        Name = c.Name,
        Level = c.Level,
        HasParagraphs = c.IsSectionChapter ,
        Paragraphs = (c.Section != null) ? c.Section.Paragraphs : null ,
        HasTables = c.IsTableChapter ,
        Table = (c.Table!=null) ? c.Table.GetTable() :null
        
      };
      foreach (var item in c.Children)
      {
        chp.Children.Add(this.ConvertChapter(item));
      }
      return chp;
    }
    private readonly WriterSelector writeSelector;
    private readonly ISaveDocumentDialogService dialog;
  }
}
