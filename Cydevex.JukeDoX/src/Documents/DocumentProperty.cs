/*
 * Exposes a document's properties as a read-only observable collection; the constructor copies the
 * given list into a new inner collection, so later changes to that list are not seen here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Cydevex.JukeDoX.Documents.MetaData;


namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// ドキュメント毎のメタデータのコレクション
  /// </summary>
  /// <remarks>
  /// 文書作成時の条件がセットされる文書全体にかかるプロパティ情報を格納
  /// 変更不可
  /// </remarks>
  public class DocumentProperty : ReadOnlyObservableCollection<Property>
  {
    public DocumentProperty(IList<Property> list )
      : base(new ObservableCollection<Property>(list)) 
    {

    }
  }
}
