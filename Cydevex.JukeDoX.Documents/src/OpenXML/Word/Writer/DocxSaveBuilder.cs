/*
 * Writes a chapter tree into a new Word file that starts as a copy of a template stored in the
 * project's resources. Save copies the template to the target path, opens it, strips the body's
 * paragraphs and section properties, and then appends the generated content. Each chapter becomes
 * either a heading plus body paragraphs, or an empty heading-styled paragraph followed by a
 * bordered table. Image contents are written through ImageWriter against the open document, so
 * images can only be added while the package is open inside Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Properties;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Word;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableProperties = DocumentFormat.OpenXml.Wordprocessing.TableProperties;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
using ChapterTableRow = Cydevex.JukeDoX.Documents.Chapter.TableRow;


namespace Cydevex.JukeDoX.Documents.OpenXML.Word.Writer
{
    class DocxSaveBuilder
    {
        private readonly string path;
        private readonly ChapterTree chapters;
        private readonly IList<Property> props;
        private readonly IList<RubyInfo> rubies;


        /// <summary>
        /// Only stores the arguments; nothing touches the disk until Save is called.
        /// </summary>
        public DocxSaveBuilder(string path, ChapterTree chapters, IList<Property> props, IList<RubyInfo> rubies)
        {
            this.path = path;
            this.chapters = chapters;
            this.props = props;
            this.rubies = rubies;
        }

        /// <summary>
        /// The steps run in a fixed order: copy, clean, fill, save. Filling before cleaning would
        /// let the template's own paragraphs stay mixed in with the new content. Leaving the using
        /// block disposes the package, which also closes the file.
        /// </summary>
        public async Task Save()
        {
            using (WordprocessingDocument doc = await CopyTemplate(path))
            {
                CleanTemplate(doc);
                AddElements(doc);
                doc.MainDocumentPart.Document.Save();
            }
        }

        /// <summary>
        /// File.Create overwrites any existing file at the path. The write stream is closed before
        /// the package is opened, because File.Create takes the file without sharing and a second
        /// open would fail while that stream is still alive.
        /// </summary>
        private static async Task<WordprocessingDocument> CopyTemplate(string path)
        {
            byte[] template = Resources.template;
            // This creates the output folder if it is missing. A bare file name is taken in the
            // current folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var fs = File.Create(path))
            {
                await fs.WriteAsync(template, 0, template.Length);
            }
            return WordprocessingDocument.Open(path, true);
        }

        /// <summary>
        /// The loops use ToList because removing nodes while walking the live Elements sequence
        /// would break the enumeration. Only paragraphs and section properties directly under the
        /// body are removed; any other top-level elements from the template, such as tables, stay
        /// in place.
        /// </summary>
        private static void CleanTemplate(WordprocessingDocument doc)
        {
            foreach (var para in doc.MainDocumentPart.Document.Body.Elements<Paragraph>().ToList())
            {
                para.Remove();
            }
            foreach (var sect in doc.MainDocumentPart.Document.Body.Elements<SectionProperties>().ToList())
            {
                sect.Remove();
            }
        }

        private void AddElements(WordprocessingDocument doc)
        {
            // 目次の関係でadd view する前に全部処理する
            foreach (var c in chapters.GetAllChapters().ToArray())
            {
                foreach (var element in CreateChapterElements(c, doc))
                {
                    if (element != null)
                    {
                        doc.MainDocumentPart.Document.Body.Append(element);
                    }
                }
            }
        }

        /// <summary>
        /// A chapter that has tables is written only as its table, so any paragraphs it has are not
        /// written.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateChapterElements(IChapter c, WordprocessingDocument doc)
        {
            if (!c.HasTables)
            {
                return GetParagraphs(c, doc);
            }
            return GetTable(c, doc);
        }

        /// <summary>
        /// CreateParagraphsFix is an iterator, so its elements are built lazily, one at a time, as
        /// AddElements appends them.
        /// </summary>
        private IEnumerable<OpenXmlElement> GetParagraphs(IChapter chap, WordprocessingDocument doc)
        {
            if (!chap.Paragraphs.Any())
            {
                return Enumerable.Empty<OpenXmlElement>();
            }
            return CreateParagraphsFix(chap, doc);
        }

        /// <summary>
        /// The first text content of the first paragraph supplies the heading. Each later paragraph
        /// is written as a normal paragraph.
        /// </summary>
        private IEnumerable<OpenXmlElement> CreateParagraphsFix(IChapter chap, WordprocessingDocument doc)
        {
            // 段落
            var para = chap.Paragraphs[0];
            Content ft = para.FirstOrDefault(c => c.ContentType == ContentType.Text);
            // A blank or missing first text still emits a heading paragraph with empty text, so
            // the chapter keeps its place in the heading sequence; the paragraph's other contents
            // follow in a normal paragraph.
            if (string.IsNullOrWhiteSpace(ft?.Text))
            {
                var p = new Paragraph(new Run(new Text(ft?.Text ?? "")));
                SetStyle(p, chap.Level);
                yield return p;

                Paragraph remain = CreateRemainPara(doc, para, ft, new string[0]);
                SetNormalStyle(remain);
                if (remain.HasChildren)
                {
                    yield return remain;
                }
            }
            else
            {
                // The first non-empty line becomes the heading. For example, "Intro\nA\nB" gives
                // the heading "Intro", and "A" and "B" are joined again with Environment.NewLine
                // inside a single run of the remaining paragraph. Unlike the blank-text branch,
                // this branch yields the remaining paragraph even when it has no children.
                string[] fLine = ft.Text.NormalizeNewLine(NewLine.System)
                    .Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                var p = new Paragraph(new Run(new Text(fLine[0])));
                SetStyle(p, chap.Level);
                yield return p;

                Paragraph remain = CreateRemainPara(doc, para, ft, fLine);
                SetNormalStyle(remain);
                yield return remain;
            }

            foreach (var contents in chap.Paragraphs.Skip(1))
            {
                Paragraph p = CreateParagraph(contents, doc);
                SetNormalStyle(p);
                yield return p;
            }
        }

        /// <summary>
        /// The remaining paragraph keeps the original order of the contents. The heading text is
        /// replaced in its own position by its leftover lines, while the other text and image
        /// contents are written as they are. Content types other than Text and Image are skipped.
        /// </summary>
        private Paragraph CreateRemainPara(
            WordprocessingDocument doc, Contents para, Content ft, string[] fLine)
        {
            var p = new Paragraph();
            foreach (var c in para)
            {
                // 見出しで残ったテキストの再処理
                if (c == ft)
                {
                    // Skip(1) drops the line already used as the heading. In the blank-text branch
                    // fLine is empty, so s is empty and the heading text adds nothing here.
                    string s = string.Join(Environment.NewLine, fLine.Skip(1));
                    // The loop keeps going, so contents after the heading text are still written.
                    if (string.IsNullOrWhiteSpace(s))
                    {
                        continue;
                    }
                    p.Append(new Run(new Text(s)));
                    continue;
                }

                switch (c.ContentType)
                {
                    case ContentType.Text:
                        p.Append(new Run(new Text(c.Text)));
                        break;
                    case ContentType.Image:
                        AddImage(p, c, doc);
                        break;
                }
            }
            return p;
        }

        /// <summary>
        /// Only Text and Image contents produce output. An empty Contents yields a paragraph with
        /// no runs, and that paragraph is still written.
        /// </summary>
        private Paragraph CreateParagraph(Contents contents, WordprocessingDocument doc)
        {
            var p = new Paragraph();
            foreach (var c in contents)
            {
                switch (c.ContentType)
                {
                    case ContentType.Text:
                        p.Append(new Run(new Text(c.Text)));
                        break;
                    case ContentType.Image:
                        AddImage(p, c, doc);
                        break;
                }
            }
            return p;
        }

        /// <summary>
        /// A chapter with no level gets the normal body style for its heading line, so it does not
        /// appear as a heading.
        /// </summary>
        private static void SetStyle(Paragraph p, int? level)
        {
            if (level == null)
            {
                SetNormalStyle(p);
                return;
            }
            SetLevelStyle(p, level.Value);
        }

        /// <summary>
        /// The level is clamped to the range the heading style IDs use. For example, level 0 gives
        /// "1", level 12 gives "9", and level -3 gives "1".
        /// </summary>
        private static void SetLevelStyle(Paragraph p, int level)
        {
            int lv = level + 1;
            if (lv < 1)
            {
                lv = 1;
            }
            else if (lv > 9)
            {
                lv = 9;
            }
            // 見出しスタイルのIDは"1"から始まるが level の 0表記に合わせて+1する
            ParagraphStyleId STYLE = new ParagraphStyleId() { Val = lv.ToString() };
            ParagraphProperties LEVEL =
                new ParagraphProperties { ParagraphStyleId = STYLE };

            p.ParagraphProperties = LEVEL;
        }

        private static void SetNormalStyle(Paragraph p)
        {
            // This style ID is the one every body paragraph in this builder is given.
            const string NORMAL = @"a";
            ParagraphStyleId STYLE = new ParagraphStyleId() { Val = NORMAL };
            ParagraphProperties LEVEL =
                new ParagraphProperties { ParagraphStyleId = STYLE };
            p.ParagraphProperties = LEVEL;
        }

        private IEnumerable<OpenXmlElement> GetTable(IChapter chapter, WordprocessingDocument doc)
        {
            // 先に空行を入れておく（段落を入れないと表が巻き込まれる）
            var p = new Paragraph();
            p.Append(new Run(new Text("")));
            // Level 0 maps to style ID "1", so this paragraph is styled as a top-level heading
            // even though its text is empty.
            SetLevelStyle(p, 0);
            yield return p;

            string name = chapter.Name;
            // The grid gets as many columns as the longest row has cells; shorter rows simply have
            // fewer cells. Max throws on an empty sequence, so a table with no rows fails here.
            int columnCount = chapter.Table.Max(r => r.Count);

            Table table = PrepareTable(name, columnCount);
            TableRow[] rows = chapter.Table.Select(r => GetRow(r, doc)).ToArray();
            table.Append(rows);

            yield return table;
        }

        /// <summary>
        /// The properties are appended before the grid, the order the table schema expects after
        /// the table's own properties.
        /// </summary>
        private Table PrepareTable(string name, int columnCount)
        {
            var table = new Table();
            TableProperties props = CreateTableProperties(name);
            TableGrid grid = CreateTableGrid(columnCount);
            table.AppendChild(props);
            table.AppendChild(grid);
            return table;
        }

        /// <summary>
        /// All six edges get the same single line, size 4 and colour "auto": the four outer edges
        /// plus the inside horizontal and vertical lines between cells.
        /// </summary>
        private static TableProperties CreateTableProperties(string name)
        {
            var props = new TableProperties(
                new TableBorders(
                    new TopBorder
                    {
                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                        Color = "auto",
                        Size = 4u,
                        Space = 0u
                    },
                    new LeftBorder
                    {
                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                        Color = "auto",
                        Size = 4u,
                        Space = 0u
                    },
                    new BottomBorder
                    {
                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                        Color = "auto",
                        Size = 4u,
                        Space = 0u
                    },
                    new RightBorder
                    {
                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                        Color = "auto",
                        Size = 4u,
                        Space = 0u
                    },
                    new InsideHorizontalBorder
                    {
                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                        Color = "auto",
                        Size = 4u,
                        Space = 0u
                    },
                    new InsideVerticalBorder
                    {
                        Val = new EnumValue<BorderValues>(BorderValues.Single),
                        Color = "auto",
                        Size = 4u,
                        Space = 0u
                    }));

            return props;
        }

        private TableGrid CreateTableGrid(int columnCount)
        {
            // Every grid column gets the same width value.
            OpenXmlElement[] grids = Enumerable.Range(0, columnCount).Select(i => new GridColumn { Width = "100" })
                .ToArray();
            return new TableGrid(grids);
        }

        private TableRow GetRow(ChapterTableRow r, WordprocessingDocument doc)
        {
            OpenXmlElement[] cells = r.Select(c => GetCell(c, doc)).ToArray();
            return new TableRow(cells);
        }

        /// <summary>
        /// Each cell receives its width properties first, followed by one paragraph built from the
        /// contents; a cell must contain at least one paragraph, which CreateParagraph always
        /// returns even when it is empty.
        /// </summary>
        private TableCell GetCell(Contents c, WordprocessingDocument doc)
        {
            var cell = new TableCell();

            var props = new TableCellProperties(new OpenXmlElement[]
            {
                new TableCellWidth { Type = new EnumValue<TableWidthUnitValues>(TableWidthUnitValues.Dxa), Width = "10000" }
            });

            Paragraph p = CreateParagraph(c, doc);

            cell.Append(props);
            cell.Append(p);

            return cell;
        }

        /// <summary>
        /// The image file is read from its local path, and the drawing is appended while both the
        /// stream and the ImageWriter are still open, before the using blocks dispose them. If the
        /// file is missing, File.OpenRead throws, and the save stops partway through.
        /// </summary>
        private void AddImage(Paragraph p, Content content, WordprocessingDocument doc)
        {
            using (FileStream fs = File.OpenRead(content.Image.LocalPath))
            using (var iw = new ImageWriter(fs, doc))
            {
                p.AppendChild(iw.GetImage());
            }
        }
    }
}
