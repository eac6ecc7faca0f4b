/*
 * Writes a two-slide PowerPoint file with the Open XML SDK and checks what the selected reader
 * makes of it. It expects one chapter per slide, paragraphs from shape text, the picture and the
 * notes, and the creator from the core properties. CreatePptx builds every part, and it can leave
 * out the core properties part. Each test reads the file through ReaderSelector and
 * ReaderTestHelper.Read. The first test also checks that the file is released after reading.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.MetaData;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using A = DocumentFormat.OpenXml.Drawing;

namespace Cydevex.Tests
{
    public class PptxReaderTests
    {
        /// <summary>
        /// A shape with one paragraph holding one run. Id 2 sets it apart from the shape tree's Id
        /// 1 and the picture's Id 3 on the same slide.
        /// </summary>
        private static Shape TextShape(string text) => new Shape(
            new NonVisualShapeProperties(new NonVisualDrawingProperties { Id = 2, Name = "文" }, new NonVisualShapeDrawingProperties(), new ApplicationNonVisualDrawingProperties()),
            new ShapeProperties(),
            new TextBody(new A.BodyProperties(), new A.Paragraph(new A.Run(new A.Text(text)))));

        /// <summary>
        /// Used for both slides and notes, so each of them holds a single text shape.
        /// </summary>
        private static CommonSlideData SlideData(string text) => new CommonSlideData(new ShapeTree(
            new NonVisualGroupShapeProperties(new NonVisualDrawingProperties { Id = 1, Name = "" }, new NonVisualGroupShapeDrawingProperties(), new ApplicationNonVisualDrawingProperties()),
            new GroupShapeProperties(),
            TextShape(text)));

        /// <summary>
        /// Slide 1 has its text and a picture; slide 2 has its text and speaker notes; the core
        /// properties name the author unless they are left out.
        /// </summary>
        private static string CreatePptx(bool coreProperties = true)
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "発表.pptx");
            using (var doc = PresentationDocument.Create(path, DocumentFormat.OpenXml.PresentationDocumentType.Presentation))
            {
                var pp = doc.AddPresentationPart();
                var ids = new SlideIdList();
                // Slide ids start at 256, the lowest value the PresentationML schema allows, and
                // go up by one per slide.
                uint id = 256;
                foreach (var (text, note) in new[] { ("表紙", null), ("本文", "メモ") })
                {
                    var sp = pp.AddNewPart<SlidePart>();
                    sp.Slide = new Slide(SlideData(text));
                    // A null note selects the picture branch, so only slide 1 gets an image.
                    if (note != null)
                    {
                        sp.AddNewPart<NotesSlidePart>().NotesSlide = new NotesSlide(SlideData(note));
                    }
                    else
                    {
                        // These bytes are later compared verbatim with the file the reader writes
                        // out, so only their round trip matters.
                        var image = sp.AddImagePart(ImagePartType.Png);
                        image.FeedData(new MemoryStream(new byte[] { 1, 2, 3 }));
                        // The Blip's Embed is the relationship id of the image part, which ties
                        // the picture to its data.
                        sp.Slide.CommonSlideData.ShapeTree.Append(new Picture(new NonVisualPictureProperties(new NonVisualDrawingProperties { Id = 3, Name = "図" },
                            new NonVisualPictureDrawingProperties(), new ApplicationNonVisualDrawingProperties()), new BlipFill(new A.Blip { Embed = sp.GetIdOfPart(image) }), new ShapeProperties()));
                    }
                    // RelationshipId links each entry of the slide id list to its slide part.
                    ids.Append(new SlideId { Id = id++, RelationshipId = pp.GetIdOfPart(sp) });
                }
                pp.Presentation = new Presentation(ids);
                // Returning here leaves the package without a core properties part. The using
                // block still disposes the document, which saves it.
                if (!coreProperties)
                {
                    return path;
                }
                // The core properties XML is written by hand through a UTF-8 writer without a BOM,
                // and it holds only dc:creator.
                using (var w = new StreamWriter(doc.AddCoreFilePropertiesPart().GetStream(), new UTF8Encoding(false)))
                {
                    w.Write("<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" " +
                        "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:creator>著者</dc:creator></cp:coreProperties>");
                }
            }
            return path;
        }

        [Fact]
        public void ReadsEachSlideWithItsShapesAndNotesNumberedFromOne()
        {
            var path = CreatePptx();
            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(path));

            var slides = doc.ChapterTree.Children;
            Assert.Equal(new[] { "スライド 1", "スライド 2" }, slides.Select(s => s.Name));
            // Slide 1 yields its text and then a second paragraph with empty text that carries the
            // picture.
            Assert.Equal(new[] { "表紙", "" }, slides[0].Paragraphs.Select(p => p.Text));
            // The picture's content item exposes a LocalPath to the copy of the image that the
            // reader wrote.
            var picture = slides[0].Paragraphs.Last().Single(c => c.Image != null).Image;
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(picture.LocalPath));
            // The notes text follows the slide text as one more paragraph.
            Assert.Equal(new[] { "本文", "メモ" }, slides[1].Paragraphs.Select(p => p.Text));
            Assert.Contains(doc.Properties, p => p.Type == PropertyType.DcCreator && p.Value == "著者");
            // the presentation is released once read: it opens for exclusive writing
            File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
        }

        [Fact]
        public void ReadsAPresentationWithoutCoreProperties()
        {
            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(CreatePptx(false)));

            Assert.Equal(2, doc.ChapterTree.Children.Count);
            // Without a core part, reading still succeeds and no DcCreator property is made.
            Assert.DoesNotContain(doc.Properties, p => p.Type == PropertyType.DcCreator);
        }
    }
}
