/*
 * Presents a JDXTable as a WPF flow-document Section with one paragraph per cell, and keeps the
 * two in step. The constructor creates every paragraph in GetAll order and records it in two
 * dictionaries, one from cell to paragraph and one from paragraph to cell. The Section holds only
 * the paragraphs of cells inside the table's SelectedRange that have non-empty text, and it is
 * rebuilt whenever SelectedRange changes. Save copies each paragraph's text back into its cell.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Playback;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;

namespace Cydevex.JukeDoX.Documents {
    class TableChapterSync : IChapterSync {
        private readonly ITableSetting tableSeting;

        public JDXChapter Chapter { get; }
        public JDXTable Table { get; }
        public Section Section { get; } = new Section();
        public Dictionary<JDXTableCell, Paragraph> CellRelation { get; } = new Dictionary<JDXTableCell, Paragraph>();
        public Dictionary<Paragraph, JDXTableCell> Relation { get; } = new Dictionary<Paragraph, JDXTableCell>();

        public TableChapterSync(JDXTable table, ITableSetting tblSetting) {
            this.Table = table;
            this.tableSeting = tblSetting;

            foreach (JDXTableCell cell in this.Table.GetAll()) {
                var para = Builder.Createparagraph(cell);
                // Any change on the cell replaces all of the paragraph's inlines with one plain
                // Run of the new text, so formatting or images added to the paragraph are dropped.
                cell.PropertyChanged += (s, e) => {
                    para.Inlines.Clear();
                    para.Inlines.Add(new Run((s as JDXTableCell).Text));
                };
                this.CellRelation.Add(cell, para);
                this.Relation.Add(para, cell);
            }

            // Must run after both dictionaries are filled, because UpdateSection looks up every
            // selected cell in CellRelation.
            this.UpdateSection();

            // Subscribed after the first build, so only later SelectedRange assignments rebuild
            // the section.
            this.Table.PropertyChanged += Table_PropertyChanged;
        }

        public IEnumerable<Paragraph> Paragraphs {
            get { return this.Section.Blocks.OfType<Paragraph>(); }
        }

        /// <summary>
        /// Finds the first cell whose contents compare equal to the argument with ==, and returns
        /// null when none matches.
        /// </summary>
        public Paragraph Get(Contents contents) {
            var cell = this.Table.GetAll().FirstOrDefault(c => c.GetContents() == contents);
            return Get(cell);
        }
        public Paragraph Get(JDXTableCell cell) {
            if (cell == null) { return null; }
            if (this.CellRelation.ContainsKey(cell)) {
                return this.CellRelation[cell];
            }
            return null;
        }

        /// <summary>
        /// Sets each cell's Text to its paragraph's text. A changed value rewrites the cell
        /// contents and fires the handler above, which rebuilds the paragraph as a single Run; an
        /// unchanged value does nothing.
        /// </summary>
        public void Save() {
            foreach (var rel in this.Relation) {
                Saver.WritebackParagraph(rel.Value, rel.Key);
            }
        }

        private void Table_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "SelectedRange") {
                this.UpdateSection();
            }
        }
        private void UpdateSection() {
            var cells = this.Table.GetRange(this.Table.SelectedRange);
            // Clearing first detaches every paragraph, so the same Paragraph objects can be added
            // again, since a block belongs to at most one collection.
            this.Section.Blocks.Clear();
            foreach (var cell in cells) {
                // The indexer throws for an unknown cell, but GetRange yields cells from the same
                // grid that was registered in the constructor.
                var para = this.CellRelation[cell];
                if (!String.IsNullOrEmpty(para.GetText())) {
                    this.Section.Blocks.Add(para);
                }
            }
        }

        private static class Builder {
            public static Paragraph Createparagraph(JDXTableCell cell) {
                Paragraph para = new Paragraph();
                // An exception while adding the Run is swallowed and leaves an empty paragraph,
                // which UpdateSection then keeps out of the section.
                try {
                    para.Inlines.Add(new Run(cell.Text));
                } catch (Exception) {
                }
                return para;
            }

            private static Inline CreateContent(Content content) {
                if (content.ContentType == ContentType.Text) {
                    return new Run(content.Text);
                } else {
                    // Non-text content becomes an image that is scaled uniformly and can only
                    // shrink to fit, never grow.
                    ImageSource img = GetImage(content.Image);
                    return new InlineUIContainer() {
                        Child = new System.Windows.Controls.Image() {
                            Source = img,
                            Stretch = System.Windows.Media.Stretch.Uniform,
                            StretchDirection = System.Windows.Controls.StretchDirection.DownOnly
                        }
                    };
                }
            }

            private static ImageSource GetImage(Uri src) {
                var bmpImage = new System.Windows.Media.Imaging.BitmapImage();
                bmpImage.BeginInit();
                bmpImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.Default;
                bmpImage.UriSource = src;
                bmpImage.EndInit();
                return bmpImage;
            }
        }

        private static class Saver {
            public static void WritebackParagraph(JDXTableCell cell, Paragraph paragraph) {
                cell.Text = paragraph.GetText();
            }

            private static Contents GetParagraph(Paragraph paragraph) {
                var list = paragraph.Inlines.Select(p => CreateContentSource(p)).Where(p => p != null).ToList();
                return new Contents(list);
            }
            /// <summary>
            /// A Run becomes text content and an InlineUIContainer becomes image content; any other
            /// inline gives null, which GetParagraph filters out.
            /// </summary>
            private static Content CreateContentSource(Inline item) {
                if (item is Run) {
                    return CreteTextContent(item as Run);
                } else if (item is InlineUIContainer) {
                    return CreateImageContent(item as InlineUIContainer);
                }
                return null;
            }

            private static Content CreteTextContent(Run item) {
                return new Content(item.Text);
            }
            private static Content CreateImageContent(InlineUIContainer ilc) {
                var img = ilc.Child as System.Windows.Controls.Image;
                if (img == null) { return null; }
                var bmp = img.Source as System.Windows.Media.Imaging.BitmapImage;
                if (bmp == null) { return null; }
 // Null unless the container holds an Image whose source is a BitmapImage with a UriSource.
 System.Uri uri = bmp.UriSource;
                if (uri != null) {
                    return new Content(uri);
                } else {
                    return null;
                }
            }
        }
    }
}
