/*
 * Holds the start and end of a text span as paragraph offsets, set once at construction.
 */
using System.Linq;

namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// ドキュメント範囲
  /// </summary>
  public class DocumentRange
  {
    public DocumentRange(ParagraphOffset from, ParagraphOffset to)
    {
      this.From = from;
      this.To = to;
    }

    public ParagraphOffset From
    {
      get;
      private set;
    }

    public ParagraphOffset To
    {
      get;
      private set;
    }
  }
}
