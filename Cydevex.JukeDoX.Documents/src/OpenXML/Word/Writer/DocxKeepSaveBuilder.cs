/*
 * Builds a new .docx by copying the original file to the target path, then replacing the body's
 * paragraphs with edited chapter contents while keeping each paragraph's style. Save splits the
 * body into chapter sources, passing 4 to the splitter, and flattens the chapter tree. It then
 * walks both in order: for each source it takes the leading run of chapters with the source's
 * level, skips past them and rewrites that source. A rewrite pairs the old paragraphs with the new
 * contents, inserts the new paragraphs before the source's last paragraph, and then removes every
 * old one. The work runs on a thread-pool task.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Word;
using Cydevex.JukeDoX.Documents.Word.Chapter;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using DOOXML = DocumentFormat.OpenXml;
using DPKG = DocumentFormat.OpenXml.Packaging;
using WORD = DocumentFormat.OpenXml.Wordprocessing;

namespace Cydevex.JukeDoX.Documents.OpenXML.Word.Writer
{
    /// <summary>
    /// 描画情報を極力保ったまま、新規ファイルを作ります
    /// </summary>
    class DocxKeepSaveBuilder
    {
        /// <summary>
        /// 保存先のパス
        /// </summary>
        string path;

        /// <summary>
        /// コピー元のパス
        /// </summary>
        string origpath;

        /// <summary>
        /// パラグラフの章情報
        /// </summary>
        ChapterTree chapters;

        /// <summary>
        /// プロパティ情報
        /// </summary>
        IList<Property> props;

        /// <summary>
        /// ルビ情報
        /// </summary>
        IList<RubyInfo> rubies;

        public DocxKeepSaveBuilder(string path, string origpath, ChapterTree chapters, IList<Property> props, IList<RubyInfo> rubies)
        {
            this.path = path;
            this.origpath = origpath;
            this.chapters = chapters;
            this.props = props;
            this.rubies = rubies;
        }

        public async Task Save()
        {
            await Task.Run(() =>
            {

                // Edits go to the copy at the target path, not to the original file, and the using
                // block disposes the opened package when the rewrite ends.
                using (var doc = this.CopyOriginal())
                {
                    // Word文書内の直下の段落を取り出す
                    // このとき、パラグラフは表なども拾う（章として機能しない表なども含む）
                    var mchapters = DocxSplitter.SplitAllParagraph(doc.MainDocumentPart.Document.Body, 4);

                    // 章情報を取り出せるように平坦化する
                    var sechap = chapters.GetAllChapters();

                    foreach (var source in mchapters)
                    {
                        // 対応する章情報をいくつか取り出す
                        var match = MatchChapter(source, sechap);
                        // Skipping the matched count keeps the flattened list aligned with the
                        // sources. A source that matched nothing consumes no chapters, so the next
                        // source starts from the same chapter.
                        sechap = sechap.Skip(match.Count);
                        // 対応する情報を書き出す


                        RewriteChapters(source, match, doc);
                    }

                }
            });
        }

        /// <summary>
        /// File.Copy overwrites any existing file at the target, and the package is opened
        /// editable, so the caller owns it and must dispose it.
        /// </summary>
        DOOXML.Packaging.WordprocessingDocument CopyOriginal()
        {
            // A bare file name is taken in the current folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.Copy(origpath, path, true);
            return DOOXML.Packaging.WordprocessingDocument.Open(path, true);
        }

        /// <summary>
        /// パラグラフから見出しレベルが一致するものを取り出します
        /// </summary>
        IList<IChapter> MatchChapter(ChapterSource cs, IEnumerable<IChapter> em)
        {
            var level = cs.GetLevel();
            // TakeWhile stops at the first mismatch: for a level 2 source and chapter levels 2, 2,
            // 1, 2, it takes two chapters. If the first chapter differs, the list is empty.
            return em.TakeWhile(c => c.Level == level).ToList();
        }

        void RewriteChapters(ChapterSource cs, IList<IChapter> chaps, DPKG.WordprocessingDocument doc)
        {
            // An empty source has no paragraphs to replace or remove.
            if (cs.IsParagraphsEmpty())
            {
                return;
            }

            // When no chapter matched, nothing is inserted, but the old paragraphs are still
            // removed below, so that part of the body is dropped.
            if (chaps.Any())
            {
                // コンテンツをパラグラフ情報に挿入する
                var insertPos = cs.GetParagraphs().Last();
                InsertParagraphs(cs, chaps, insertPos, doc);
            }

            // 新しく構築したので消去する
            foreach (var p in cs.GetParagraphs())
            {
                p.Remove();
            }
        }

        void InsertParagraphs(ChapterSource cs, IList<IChapter> chaps, WORD.Paragraph insertPos, DPKG.WordprocessingDocument doc)
        {
            // パラグラフペアを作成する（対応するコンテンツのないパラグラフ、たとえば削除された段落は書き出さない）
            foreach (var pair in GetPairs(cs, chaps).Where(t => t.Item2 != null))
            {
                var par = pair.Item1;
                var con = pair.Item2;
                // The style id comes from the paired old paragraph, so the rewritten text keeps
                // the original look.
                var p = GetParagraph(con, par.GetStyle().GetStyleId(), doc);
                // 挿入位置にパラグラフ情報を作成して挿入する
                insertPos.InsertBeforeSelf(p);
            }
        }

        IEnumerable<Tuple<WORD.Paragraph, Contents>> GetPairs(ChapterSource cs, IList<IChapter> chaps)
        {
            // パラグラフとコンテンツをペアにして処理をする
            // 表などでパラグラフの数が足りない場合はnullで入力され、
            // 表以外のパラグラフが量が足りない場合は新規にパラグラフが作成されます
            var par = cs.GetParagraphs().Concat(Enumerable.Repeat((WORD.Paragraph)null, int.MaxValue));
            var con = chaps.SelectMany(c => c.Paragraphs).Concat(Enumerable.Repeat((Contents)null, int.MaxValue));
            return par.Zip(con, (i1, i2) => Tuple.Create(i1, i2)).TakeWhile(t => (t.Item1 != null) || (t.Item2 != null));
        }

        WORD.Paragraph GetParagraph(Contents contents, string styleId, DPKG.WordprocessingDocument doc)
        {
            var paragraph = new WORD.Paragraph();

            // テキスト処理
            foreach (var c in contents)
            {
                switch (c.ContentType)
                {
                    case ContentType.Text:
                        AddText(paragraph, c);
                        break;
                    case ContentType.Image:
                        AddImage(paragraph, c, doc);
                        break;
                    case ContentType.Audio:
                        // Audio and video contents add nothing to the paragraph.
                        break;
                    case ContentType.Video:
                        break;
                }
            }

            var p = new WORD.ParagraphProperties();
            // The typed ParagraphProperties setter places the properties element ahead of the runs
            // already appended, as the schema requires.
            paragraph.ParagraphProperties = p;
            // Without a style id the properties stay empty, so the paragraph takes the document's
            // default style.
            if (styleId != null)
            {
                p.ParagraphStyleId = new WORD.ParagraphStyleId() { Val = styleId };
            }

            return paragraph;
        }

        void AddText(WORD.Paragraph p, Content content)
        {
            // Each text content becomes one run holding one text element.
            var text = new WORD.Text(content.Text);
            var r = new WORD.Run(text);
            p.Append(r);
        }

        void AddImage(WORD.Paragraph p, Content content, DPKG.WordprocessingDocument doc)
        {
            // The image is read from its local file, and the stream and the ImageWriter are
            // disposed once the drawing element has been appended.
            using (var s = File.OpenRead(content.Image.LocalPath))
            using (var setter = new ImageWriter(s, doc))
            {
                p.AppendChild(setter.GetImage());
            }
        }
    }
}
