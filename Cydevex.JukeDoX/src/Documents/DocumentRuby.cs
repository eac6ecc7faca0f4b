/*
 * Exposes ruby entries read-only; the constructor copies the given list, so later changes to that
 * list do not show here.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Cydevex.JukeDoX.Documents.Ruby;


namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// ルビリスト
  /// </summary>
  /// <remarks>
  /// 変更不可
  /// </remarks>
  public class DocumentRuby : ReadOnlyObservableCollection<RubyInfo>
  {
    public DocumentRuby(IList<RubyInfo> list)
      : base(new ObservableCollection<RubyInfo>(list))
    {

    }
  }
}
