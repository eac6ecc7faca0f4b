/*
 * Builds the chapter tree of a Word document. DocxSplitter cuts the body into ChapterSource items,
 * and those with neither a table nor paragraph text are skipped. Each remaining source becomes a
 * table chapter or a paragraph chapter. Embedded images are copied into the read cache and
 * referenced by the Uri it returns. The ruby setting decides whether ruby base text or its reading
 * is taken.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.Word.Chapter;
using DocumentFormat.OpenXml.Packaging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using DRAWING = DocumentFormat.OpenXml.Drawing;
using WORD = DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.JukeDoX.Documents.Word
{
    /// <summary>
    /// Word文書の本文を見出しで区切り、見出しレベルで入れ子にした章の木を作ります
    /// </summary>
    internal class DocumentChapterReader
    {
        private readonly WordprocessingDocument document;
        private readonly IDocxReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        public DocumentChapterReader(WordprocessingDocument document, IDocxReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.document = document;
            this.setting = setting;
            this.readcache = readcache;
        }

        /// <summary>
        /// Chapters are appended in the order the splitter yields them, and the token is checked
        /// before each one.
        /// </summary>
        public ChapterTree Read(CancellationToken token)
        {
            var tree = new ChapterTree();
            var body = this.document.MainDocumentPart.Document.Body;
            foreach (var source in new DocxSplitter(this.setting).Split(body))
            {
                token.ThrowIfCancellationRequested();
                // 文字のない章（表の前に置かれた空の見出しなど）は章にしない
                if (source.Table == null && source.IsParagraphsEmpty())
                {
                    continue;
                }
                tree.Append(this.CreateChapter(source));
            }
            return tree;
        }

        /// <summary>
        /// 表の章は表だけを、それ以外は見出しを先頭にした段落を持ちます
        /// </summary>
        private IChapter CreateChapter(ChapterSource source)
        {
            // A source with a table gives a chapter without paragraphs, even if it also has
            // paragraphs.
            var isTable = source.Table != null;
            return new DocumentChapter()
            {
                HasParagraphs = !isTable,
                HasTables = isTable,
                Name = source.GetName(),
                Level = source.GetLevel(),
                Paragraphs = isTable ? null : new Paragraphs(source.GetParagraphs().Select(this.CreateContents).ToList()),
                Table = isTable ? new Table(this.GetRows(source.Table).ToList()) : null,
            };
        }

        private IEnumerable<TableRow> GetRows(WORD.Table table)
        {
            // Only direct rows and cells are taken. Rows are numbered from 0 in document order.
            return table.Elements<WORD.TableRow>()
                .Select((r, i) => new TableRow(r.Elements<WORD.TableCell>().Select(this.CreateCellContents).ToList(), i));
        }

        /// <summary>
        /// セル内の段落は改行でつなぎます
        /// </summary>
        private Contents CreateCellContents(WORD.TableCell cell)
        {
            // Descendants also reaches paragraphs inside tables nested in the cell, so their text
            // and images are merged into this one cell.
            var paras = cell.Descendants<WORD.Paragraph>().ToList();
            var con = new Contents();
            con.AppendText(new TextUtil().Join(paras.Select(this.GetText)));
            // The images of all the cell's paragraphs are gathered in paragraph order, after the
            // text.
            con.AppendImage(paras.SelectMany(this.GetImages).ToArray());
            return con;
        }

        private Contents CreateContents(WORD.Paragraph p)
        {
            var con = new Contents();
            con.AppendText(this.GetText(p));
            con.AppendImage(this.GetImages(p).ToArray());
            return con;
        }

        private string GetText(WORD.Paragraph p)
        {
            // ルビを置き換えるなら親文字の代わりにルビの読みを使う
            var texts = this.setting.DocxReplaceRuby ? p.GetTextInRuby() : p.GetText();
            return string.Concat(texts);
        }

        /// <summary>
        /// 段落に埋め込まれた画像を読み取りキャッシュに書き出します
        /// </summary>
        private IEnumerable<Uri> GetImages(WORD.Paragraph p)
        {
            var mdp = this.document.MainDocumentPart;
            foreach (var blip in p.Descendants<DRAWING.Blip>())
            {
                // Blips without an embed id, or whose part is not an image, such as linked
                // pictures, are skipped.
                var id = blip.Embed?.Value;
                if (string.IsNullOrWhiteSpace(id) || !(mdp.GetPartById(id) is ImagePart part))
                {
                    continue;
                }
                // The part stream stays open until the consumer asks for the next image. ToArray
                // in the callers reads them all at once.
                using (var s = part.GetStream(FileMode.Open, FileAccess.Read))
                {
                    yield return this.readcache.WriteImageCache(s);
                }
            }
        }
    }
}
