/*
 * Converts between WPF text positions and a stored form that names a paragraph and the text before
 * the position in it. A TextPointer becomes a ParagraphOffset that holds its paragraph and the
 * text from that paragraph's start. A ParagraphOffset turns back into a pointer by walking forward
 * from the paragraph start until as many characters have passed as the stored text has. A
 * DocumentRange converts through its two ends the same way.
 */
using System;
using Cydevex.JukeDoX.ChapterList;
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Documents
{
  /// <summary>
  /// TextElementに機能追加する拡張メソッド群
  /// </summary>
  public static class TextElementExtension
  {
    /// <summary>
    /// TextElement内に含まれるTextを返す。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static string GetText(this TextElement e)
    {
      TextRange rng = new TextRange(e.ContentStart , e.ContentEnd);
      // Text across several paragraphs comes back with line breaks between them.
      return rng.Text;

    }
  }


  /// <summary>
  /// ParagraphOffsetに機能追加する拡張メソッド群
  /// </summary>
  public static class ParagraphOffsetExtension
  {
    /// <summary>
    /// TextPointerを返す。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static TextPointer GetTextPointer(this ParagraphOffset e)
    {
      // Only the offset text's length is used, so the position stays correct as long as the text
      // before it in the paragraph keeps that length.
      return e.Paragraph.ContentStart.GetTextPositionByString(e.OffsetText);
    }
  }


  /// <summary>
  /// DocumentRangeに機能を追加する拡張メソッド群
  /// </summary>
  public static class DocumentRangeExtension
  {
    /// <summary>
    /// DocumentRangeが示すTextRangeを取得する。
    /// </summary>
    /// <param name="e"></param>
    /// <returns></returns>
    public static TextRange GetTextRange(this DocumentRange e)
    {
      // Each end is resolved within its own paragraph, so the range can span several paragraphs.
      var start = e.From.GetTextPointer();
      var end = e.To.GetTextPointer();
      return new TextRange(start, end);
    }

    /// <summary>
    /// DocumentRangeが示すtextを取得する。
    /// </summary>
    /// <param name="dr"></param>
    /// <returns></returns>
    public static string GetText(this DocumentRange dr)
    {
      return dr.GetTextRange().Text;
    }
  }

  /// <summary>
  /// TextPointerに機能を追加する拡張メソッド群
  /// </summary>
  public static class TextPointerExtension
  {
    /// <summary>
    /// TextPointerから段落を取得する。
    /// </summary>
    /// <param name="tp"></param>
    /// <returns></returns>
    public static Paragraph GetFirstParagraph(this TextPointer tp)
    {
      // A pointer inside a paragraph returns that paragraph; otherwise, for example between
      // blocks, the search steps forward one context at a time until it enters one.
      if (tp.Paragraph != null)
      {
        return tp.Paragraph;
      }

      do
      {
        tp = tp.GetNextContextPosition(LogicalDirection.Forward);
      } while (tp.Paragraph == null);


      return tp.Paragraph;
    }

    /// <summary>
    /// TextPointerから段落を取得する。
    /// </summary>
    /// <param name="tp"></param>
    /// <returns></returns>
    public static Paragraph GetLastParagraph(this TextPointer tp)
    {
      // Runs the same search backward, so a pointer between two paragraphs gets the one before it.
      if (tp.Paragraph != null)
      {
        return tp.Paragraph;
      }

      do
      {
        tp = tp.GetNextContextPosition(LogicalDirection.Backward);
      } while (tp.Paragraph == null);


      return tp.Paragraph;
    }

    /// <summary>
    /// TextPointerの位置からテキスト文字列を取得する
    /// </summary>
    /// <param name="position"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    public static string GetTextBetween(this TextPointer position, TextPointer target)
    {
      TextRange range = new TextRange(position, target);
      return (range.Text);
    }

    /// <summary>
    /// TextPointerをcharacterCountだけ，移動させる．
    /// </summary>
    /// <param name="position"></param>
    /// <param name="characterCount"></param>
    /// <returns></returns>
    public static TextPointer GetTextPositionAtOffset(this TextPointer position, Int32 characterCount)
    {
      TextPointer nextContextPosition;
      // Walks context by context: if a text run holds the remaining count, the exact position is
      // returned; otherwise the run length is subtracted and the walk goes on, and element tags
      // count for nothing. Example: runs "ab" and "cde" with a count of 4 leave 2 after the first
      // run, then return the point after "cd". At the end of the content, the last position is
      // returned.
      while (position != null)
      {
        // このポインタのコンテキストがTextなら
        if (position.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
        {
          Int32 runLength = position.GetTextRunLength(LogicalDirection.Forward);
          if (characterCount <= runLength)
          {
            return position.GetPositionAtOffset(characterCount);
          }
          characterCount -= runLength;
        }


        // 次のコンテキスト
        nextContextPosition = position.GetNextContextPosition(LogicalDirection.Forward);

        // nullだったら
        if (nextContextPosition == null)
        {
          return position;
        }

        // 次のポインタへ
        position = nextContextPosition;
      }


      return position;
    }

    /// <summary>
    /// TextPointerの位置から，strの長さだけ文字を進めたTextPointerを取得する．
    /// </summary>
    /// <param name="tp"></param>
    /// <param name="str"></param>
    /// <returns></returns>
    public static TextPointer GetTextPositionByString(this TextPointer tp, string str)
    {

      if (str.Length < 1)
      {
        return tp;
      }


      // lengthを移動するために用いるポインタ．
      TextPointer pointerStart = tp;
      TextPointer pointerEnd = tp;

      // pointerStart stays fixed while pointerEnd moves; each round measures the TextRange text
      // between them. Example: for "abcd" over runs "ab" and "cde", the first round finds 0
      // characters and a run of 2, the second finds "ab" with 2 remaining, the walk passes the
      // tags, and 2 fits in "cde", giving the point after "cd".
      while (true)
      {
        string between = pointerStart.GetTextBetween(pointerEnd);

        int remainder = str.Length - between.Length;


        if (remainder == 0)
        {
          return pointerEnd;
        }
        // このポインタが指す位置がテキストを含んでいるなら．
        // -> remainder はポジティブ
        if (pointerEnd.GetPointerContext(LogicalDirection.Forward) == TextPointerContext.Text)
        {
          // このポインタからスタートし，コンテキストが変わるまで文字列を読み込んだときの文字列の長さを返す
          Int32 wordLength = pointerEnd.GetTextRunLength(LogicalDirection.Forward);


          // remainder はポジティブ
          if (remainder <= wordLength)
          {
            return pointerEnd.GetPositionAtOffset(remainder);
          }

        }

        TextPointer nextContextPosition = pointerEnd.GetNextContextPosition(LogicalDirection.Forward);

        // nullだったら
        if (nextContextPosition == null)
        {
          // If the content ends first, the last reachable position is returned.
          return pointerEnd;
        }

        // 次のポインタへ

        pointerEnd = nextContextPosition;
      }

    }

    /// <summary>
    /// TextPointerをParagraphOffsetに変換する。
    /// </summary>
    /// <param name="tp"></param>
    /// <returns></returns>
    public static ParagraphOffset GetParagraphOffset(this TextPointer tp)
    {
      // The paragraph is found by searching backward; a pointer after "ab" in a paragraph "abc"
      // stores that paragraph with "ab".
      var p = tp.GetLastParagraph();
      var offset = tp.GetRangeFromParagraphStartToPointer().Text;
      return new ParagraphOffset(p , offset);
    }

    /// <summary>
    /// 段落先頭からTextPointerまでのTextRangeを返す
    /// </summary>
    /// <param name="tp"></param>
    /// <returns></returns>
    public static TextRange GetRangeFromParagraphStartToPointer(this TextPointer tp)
    {
      return new TextRange(tp.GetLastParagraph().ContentStart ,tp);
    }

    /// <summary>
    /// TextPointerから段落終端までのTextRangeを返す。
    /// </summary>
    /// <param name="tp"></param>
    /// <returns></returns>
    public static TextRange GetRangeFromPointerToParagraphEnd(this TextPointer tp)
    {
      // Uses the paragraph at or after the pointer, so a pointer between paragraphs gets the range
      // up to the end of the next one.
      var p = tp.GetFirstParagraph();
      return new TextRange(tp , p.ContentEnd);
    }
  }

  /// <summary>
  /// TextRangeに機能を追加する拡張メソッド群
  /// </summary>
  public static class TextRangeExtension
  {
    /// <summary>
    /// DocumentRange形式に変換する。
    /// </summary>
    /// <param name="tr"></param>
    /// <returns></returns>
    public static DocumentRange GetDocumentRange(this TextRange tr)
    {
      // Each end is stored against its own paragraph, so the range can be found again while those
      // paragraphs and the text before each end keep their length.
      var start = tr.Start.GetParagraphOffset();
      var end = tr.End.GetParagraphOffset();
      return new DocumentRange(start, end);
    }
  }
}
