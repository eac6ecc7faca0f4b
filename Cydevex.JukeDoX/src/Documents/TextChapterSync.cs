/*
 * Links one chapter's stored paragraph data to WPF paragraphs inside a Section the editor shows.
 * The constructor builds a paragraph for each stored paragraph and records each pair in two
 * dictionaries, one for each direction. Save rebuilds the stored list from the paragraphs the
 * section holds now: it reuses the data of known paragraphs, creates data for new ones, and drops
 * pairs whose paragraph has left the tree. Text becomes Run inlines and images become Image
 * controls in InlineUIContainers, and Save reads them back the same way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cydevex.JukeDoX.Documents.Chapter;

namespace Cydevex.JukeDoX.Documents
{
  ///////////////////////////////////////////////////
  // 段落用の段落生成クラス
  //////////////////////
  internal class TextChapterSync : IChapterSync
  {
    public JDXSection JDXText
    { get; }

    public Section Section { get; } = new Section();

    public Dictionary<Paragraph, Contents> Relation { get; } = new Dictionary<Paragraph, Contents>();

    public Dictionary<Contents, Paragraph> ReverseRelation { get; } = new Dictionary<Contents, Paragraph>();

    public Paragraphs JdxParagraphs
       { get; }

    public IEnumerable<Paragraph> Paragraphs
    {
      get
      {
        return this.Section.Blocks.OfType<Paragraph>();
      }
    }
    public TextChapterSync(JDXSection s)
    {

      this.JDXText = s;
      // This list is kept from construction; Save clears and refills the same list object.
      this.JdxParagraphs = this.JDXText.Paragraphs;

      foreach (var item in this.JdxParagraphs)
      {
        // 段落の作成
        var p = Builder.Createparagraph(item);

        // 作成した段落を参照
        this.Relation.Add(p, item);
        // Both maps are filled together and must stay in step, because Save updates them the same
        // way and each Get overload reads one of them.
        this.ReverseRelation.Add(item, p);

        // 段落をセクションに登録
        this.Section.Blocks.Add(p);
      }

    }

    public void Save()
    {
      // データをクリア
      this.JdxParagraphs.Clear();

      // 段落や追加された段落を元に段落を作成する
      foreach (var item in this.Section.Blocks.OfType<Paragraph>())
      {
        // A known paragraph writes back into its original Contents object; an unknown one, for
        // example a paragraph added in the editor, gets a new Contents and new map entries. The
        // list is rebuilt in the section's block order, so moving paragraphs reorders the data.
        if (this.Relation.ContainsKey(item))
        {
          var data = this.Relation[item];
          Saver.WritebackParagraph(data, item);
          this.JdxParagraphs.Add(data);
        }
        else
        {
          var data = new Contents();
          Saver.WritebackParagraph(data, item);
          this.Relation.Add(item, data);
          this.ReverseRelation.Add(data, item);
          this.JdxParagraphs.Add(data);
        }
      }

      // Pairs whose paragraph has no parent any more are dropped; ToArray copies the entries
      // first, because removing from a Dictionary while enumerating it throws.
      foreach (var item in this.Relation.ToArray())
      {
        var p = item.Key;
        var c = item.Value;
        if (p.Parent == null)
        {
          this.Relation.Remove(p);
          this.ReverseRelation.Remove(c);
        }
      }

    }

    public Paragraph Get(Contents c)
    {
      // Returns null for data that this chapter does not show.
      if (ReverseRelation.ContainsKey(c))
      {
        return ReverseRelation[c];
      }
      return null;
    }

    public Paragraph Get(JDXTableCell c)
    {
      // A text chapter holds no table cells, so this lookup always returns null.
      return null;
    }

    public Contents Get(Paragraph p)
    {
      if (Relation.ContainsKey(p))
      {
        return Relation[p];
      }
      else
      {
        return null;
      }
    }

    ///////////////////////////////////////////////////
    // ネストクラス段落作成用
    //////////////////////
    private static class Builder
    {
      public static Paragraph Createparagraph(Contents paragraph)
      {
        Paragraph pg = new Paragraph();
        // An item whose inline cannot be built, such as an image that fails to load, is shown
        // as an empty container that holds the item, so the next Save writes it back.
        foreach (var item in paragraph)
        {
          try
          {
            pg.Inlines.Add(CreateContent(item));
          }
          catch (Exception)
          {
            pg.Inlines.Add(new InlineUIContainer() { Tag = item });
          }
        }
        return pg;
      }

      private static Inline CreateContent(Content content)
      {
        // Any content type other than Text is treated as an image.
        if (content.ContentType == Cydevex.JukeDoX.Documents.Chapter.ContentType.Text)
        {
          return new Run(content.Text);
        }
        else
        {
          ImageSource src = GetImage(content.Image);
          return new InlineUIContainer()
          {

            Child = new Image() { Source = src, Stretch = Stretch.Uniform, StretchDirection = StretchDirection.DownOnly }

          };
        }
      }

      private static ImageSource GetImage(Uri src)
      {
        var bi = new BitmapImage();
        // The settings must go between BeginInit and EndInit; a URI that cannot be read may throw
        // there, and Createparagraph catches it.
        bi.BeginInit();
        bi.CacheOption = BitmapCacheOption.Default;
        bi.UriSource = src;
        bi.EndInit();
        return bi;
      }
    }

    //////////////
    // チャプター保存用クラス
    ///////////////
    private static class Saver
    {
      public static void WritebackParagraph(Contents contents, Paragraph paragraph)
      {
        // チャプターが登録されていない場合はクリア
        if (paragraph.Parent == null)
        {
          // Paragraphs read in Save come from the section and so have a parent; a detached
          // paragraph only empties the data.
          contents.Clear();
          return;
        }

        // データクリア
        contents.Clear();

        // 追加
        foreach (var co in paragraph.Inlines.Select(p => CreateContentSource(p)).Where(p=> p!=null))
        {
          // Inlines that map to no content are skipped rather than stored as null.
          contents.Add(co);
        }
      
      }

      /// <summary>
      /// Paragraphからパラグラフデータに変更する
      /// </summary>
      /// <param name="paragraph"></param>
      /// <returns></returns>
      private static Contents GetParagraph(System.Windows.Documents.Paragraph paragraph)
      {
        return new Contents(paragraph.Inlines.Select(p => CreateContentSource(p)).Where(p => p != null).ToList());
      }

      /// <summary>
      /// ContentItemに戻す。
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      private static Content CreateContentSource(Inline item)
      {
        // Only Run and InlineUIContainer are mapped; any other inline type, such as LineBreak or
        // Span, becomes null and is dropped.
        if (item is Run)
        {
          return CreteTextContent(item as Run);
        }
        else if (item is InlineUIContainer)
        {
          return CreateImageContent(item as InlineUIContainer);
        }
        else
        {
          return null;
        }
      }

      /// <summary>
      /// 文字列からデータ生成
      /// </summary>
      /// <param name="item"></param>
      /// <returns></returns>
      private static Content CreteTextContent(Run item)
      {
        return new Content(item.Text);
      }

      /// <summary>
      /// 図データからデータ生成
      /// </summary>
      /// <param name="ilc"></param>
      /// <returns></returns>
      private static Content CreateImageContent(InlineUIContainer ilc)
      {
        // An image is kept only when it is an Image whose source is a BitmapImage with a URI, or
        // the item of an image that failed to load; otherwise it is dropped.
        var img = ilc.Child as Image;
        if (img == null)
        {
          // A container without an Image returns the Content that Createparagraph stored in Tag,
          // or null when Tag holds none.
          return ilc.Tag as Content;
        }
        var bimg = img.Source as BitmapImage;
        if (bimg == null)
        {
          return null;
        }
        var uri = bimg.UriSource;
        if (uri == null)
        {
          return null;
        }

        // The image is stored by URI only, the same source it was loaded from.
        return new Content(uri);
      }
    }


  }
}
