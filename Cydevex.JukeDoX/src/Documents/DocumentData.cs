/*
 * Holds one open document: its chapter tree, its read-only properties and ruby list, and a sync
 * object whose view shows one chapter or all of them. Selecting a chapter first writes the view's
 * edits back into the chapters, then changes what the view shows and raises a property change.
 * Dirty tracking compares a text snapshot of every chapter, taken at construction and after each
 * save, with a fresh one; taking either snapshot saves the view first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Cydevex.JukeDoX.ChapterList;


namespace Cydevex.JukeDoX.Documents
{
  public class DocumentData : INotifyPropertyChanged
  {
    public DocumentData(JDXChapterTree ct,DocumentProperty pr,DocumentRuby rb)
    {
      this.ChapterTree = ct;
      this.Properties = pr;
      this.Rubies = rb;

      // チャプター無し用のダミーチャプター
      this.DummyRootChapter = new JDXChapter() { Name = "全てのチャプター" };
      // Sets the field directly, so construction raises no change event; the dummy chapter stands
      // for the all-chapters view.
      _CurrentChapter = this.DummyRootChapter;

      // Creating the sync object fills its view with every chapter, so the tree must already be
      // set.
      this.FlowDocumentSync = new FlowDocumentSync(this.ChapterTree);
      
      // The snapshot must be taken after the sync object exists, because GetText saves through it.
      OrigText = this.GetText();
    }

    /// <summary>
    /// オリジナルのテキスト
    /// </summary>
    private string OrigText
    { get; set; }

    /// <summary>
    /// ドキュメントのチャプター
    /// </summary>
    public JDXChapterTree ChapterTree
    { get; }

    /// <summary>
    /// メタデータ
    /// </summary>
    public DocumentProperty Properties
    { get; }

    /// <summary>
    /// ルビの情報
    /// </summary>
    public DocumentRuby Rubies
    { get; }


    /// <summary>
    /// チャプター無し用のダミーチャプター
    /// </summary>
    public JDXChapter DummyRootChapter
    { get; }


    /// <summary>
    /// 同期FlowDocument
    /// </summary>
    public FlowDocumentSync FlowDocumentSync
    { get; }

    /// <summary>
    /// 現在表示しているチャプター
    /// </summary>
    private JDXChapter _CurrentChapter;
    public JDXChapter CurrentChapter
    {
      get
      {
        return this._CurrentChapter;
      }
      private set
      {
        this.SetField(ref _CurrentChapter, value);
      }
    }


    /// <summary>
    ///  チャプターを選択する
    /// </summary>
    /// <param name="chapter"></param>
    public void SetChapter(JDXChapter chapter)
    {
      // The view's edits go back into the chapters before the view changes.
      this.FlowDocumentSync.Save();
      // Null and the dummy chapter both mean the all-chapters view, so in either case the sync
      // object gets null.
      if (chapter == null)
      {
        this.CurrentChapter = this.DummyRootChapter;
        this.FlowDocumentSync.SelectChapter(null);
        return;
      }

      if (chapter == this.DummyRootChapter)
      {
        this.CurrentChapter = this.DummyRootChapter;
        this.FlowDocumentSync.SelectChapter(null);
        return;
      }
      
      this.CurrentChapter = chapter;
      this.FlowDocumentSync.SelectChapter(chapter);
    }


    /// <summary>
    /// オリジナルテキストをリセットする
    /// </summary>
    public void ResetOrigText()
    {
      OrigText = GetText();
    }

    /// <summary>
    /// 変更されているかどうか
    /// </summary>
    /// <returns></returns>
    public bool IsDirty()
    {
      string current = GetText();
      // The comparison is ordinal, so any character difference counts as dirty, and returning to
      // the exact snapshot text clears it.
      return StringComparer.Ordinal.Equals(OrigText, current)==false;
    }

    /// <summary>
    /// 文書の構成テキストを取得する。
    /// </summary>
    /// <returns></returns>
    private string GetText()
    {
      this.FlowDocumentSync.Save();
      // Joins each chapter's ToString in the order GetAllChapters yields, with no separator.
      return String.Concat(this.ChapterTree.GetAllChapters().Select(c=>c.ToString()));
    }



    public override string ToString()
    {
      return ChapterTree.Name;
    }

    #region INotifyPropertyChanged Support

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
    {
      // Returns false and raises nothing when the new value equals the current one under the
      // type's default equality.
      if (EqualityComparer<T>.Default.Equals(field, value))
        return false;
      field = value;
      this.RaisePropertyChanged(name);
      return true;
    }

    protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
    #endregion

  }
}
