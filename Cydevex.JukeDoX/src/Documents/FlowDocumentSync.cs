/*
 * Keeps one FlowDocument that shows either every chapter's section or a single chapter's section,
 * and writes edits made in it back to the chapters. SelectChapter rebuilds the document's blocks,
 * and its Clear discards top-level paragraphs that sit outside any section, so Save must run
 * before it. Save compares the number of top-level sections with the number of chapters to decide
 * how the blocks map to chapters.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using Cydevex.JukeDoX.ChapterList;


namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// FlowDocumentを構成する。
  /// </summary>
  public class FlowDocumentSync
  {
    public FlowDocumentSync(JDXChapterTree chapterTree)
    {
      this.ChapterTree = chapterTree;

      // 初期化
      SelectChapter(null);
    }

    /// <summary>
    /// チャプターを選択する
    /// </summary>
    /// <param name="c"></param>
    public void SelectChapter(JDXChapter c)
    {
      // nullだったらすべて表示 
      if (c == null || c.ChapterSync == null)
      {
        // 初期化
        this.Document.Blocks.Clear();

        // すべてのチャプターを作成して追加する。
        foreach (var item in this.ChapterTree.GetAllChapters())
        {
          // テーブルの全セルを選択する
          if ( item.IsTableChapter)
          {
            // A table chapter has all of its cells selected before its section is shown.
            item.Table.SelectAllCell();
          }

          // セクションの段落を選択する
          this.Document.Blocks.Add(item.ChapterSync.Section);
        }

        // A null current chapter tells Save that every chapter is shown.
        this.CurrentChapter = null;
      }
      else
      {
        // 初期化
        this.Document.Blocks.Clear();

        // Only this chapter's section is shown; the Clear above detached every other section.
        this.Document.Blocks.Add(c.ChapterSync.Section);

        this.CurrentChapter = c;
      }
    }

    /// <summary>
    /// 文書のチャプター
    /// </summary>
    public JDXChapterTree ChapterTree
    { get; }


    /// <summary>
    /// 現在表示しているチャプター
    /// </summary>
    public JDXChapter CurrentChapter
    {
      get;
      private set;
    }

    /// <summary>
    /// すべてのドキュメントの構成要素を保持するFlowDocument
    /// </summary>
    public FlowDocument Document
    {      get;} = new FlowDocument();


    /// <summary>
    /// 段落を異動するEnumerableを返す。
    /// </summary>
    /// <returns></returns>
    public IEnumerable<Paragraph> GetParagraphs()
    {
      // Reads paragraphs from the chapter sections in tree order, not from the document's
      // top-level blocks.
      return this.ChapterTree.GetAllChapters().Select(c => c.ChapterSync).SelectMany(s => s.Paragraphs);
    }


    /// <summary>
    /// 表示しているデータを保存する
    /// </summary>
    public void Save()
    {

      // すべてのチャプターを表示しているとき
      if (CurrentChapter == null)
      {

        // すべてのセクション
        var sections = this.Document.Blocks.OfType<Section>().ToArray();

        // すべてのチャプター
        var chapters = this.ChapterTree.GetAllChapters().ToArray();

        // When the counts match, each section is taken to be in place, and each chapter saves its
        // own section. Example: 3 chapters and 3 sections.
        if (chapters.Length == sections.Length)      // チャプター数とセクション数が
        {

          // 1-1
          foreach (var item in chapters)
          {
            item.ChapterSync.Save();
          }

        }
        else if (chapters.Length == 1)
        {
          //カレントのチャプター
          var chap = chapters[0];

          //データクリア
          chap.ChapterSync.Section.Blocks.Clear();

          // With a single chapter, the document's top-level Paragraph blocks replace that
          // chapter's section content; other block types are not moved, and the list is copied
          // with ToArray before any adding.
          foreach (var block in this.Document.Blocks.OfType<Paragraph>().ToArray())
          {
            chap.ChapterSync.Section.Blocks.Add(block);
          }

          chap.ChapterSync.Save();
        }
        else if (sections.Length < 1)
        {
          //データクリア
          foreach (var item in chapters)
          {
            item.ChapterSync.Section.Blocks.Clear();
          }
          // With several chapters and no sections left, every chapter is emptied and all top-level
          // paragraphs go to the first chapter; for example, 3 chapters and 5 paragraphs leave the
          // first chapter with 5 paragraphs and the others with none.
          foreach (var block in this.Document.Blocks.OfType<Paragraph>().ToArray())
          {
            chapters[0].ChapterSync.Section.Blocks.Add(block);
          }
          foreach (var item in chapters)
          {
            item.ChapterSync.Save();
          }
        }
        else
        {
          // With sections present but a count that differs from the chapters', each chapter saves
          // what its own section holds, and top-level paragraphs outside the sections go into no
          // chapter.
          foreach (var item in chapters)
          {
            item.ChapterSync.Save();
          }
        }
      }
      else
      {
        // 現在表示しているチャプターを編集対象としてとらえる。
        SaveCurentChapter();
      }
    }

    private void SaveCurentChapter()
    {
      // If the document still holds any section, the chapter's section is saved as it stands;
      // otherwise the top-level paragraphs replace its content first.
      var allmodify = this.Document.Blocks.OfType<Section>().Any();

      if (allmodify)
      {
        CurrentChapter.ChapterSync.Save();
      }
      else
      {
        CurrentChapter.ChapterSync.Section.Blocks.Clear();

        foreach (var item in this.Document.Blocks.OfType<Paragraph>().ToArray())
        {
          CurrentChapter.ChapterSync.Section.Blocks.Add(item);
        }

        CurrentChapter.ChapterSync.Save();
      }

    }
  }
}
