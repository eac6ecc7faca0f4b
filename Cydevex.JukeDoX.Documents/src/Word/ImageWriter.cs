/*
 * Turns an image stream into a Run that shows the picture inline in a Word document. The
 * constructor decodes the image and computes its display size in EMU. GetImage then copies the
 * stream's bytes into a new image part of the main document and builds the Drawing, Inline,
 * Graphic and Picture elements around that part's relationship id. The writer owns both the stream
 * and the decoded image and disposes them together, so the stream must stay open until GetImage
 * has run.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml;
using Drawing = DocumentFormat.OpenXml.Drawing;

namespace Cydevex.JukeDoX.Documents.Word
{
    internal class ImageWriter : IDisposable
    {
        /// <summary>
        /// The stream must be readable and seekable, because Image.FromStream reads it here and
        /// AddImage rewinds it later.
        /// </summary>
        public ImageWriter(Stream _s , DocumentFormat.OpenXml.Packaging.WordprocessingDocument _doc)
        {
            this.s = _s;
            this.doc = _doc;
            this.mdp = this.doc.MainDocumentPart;
            this.img = System.Drawing.Image.FromStream(s);
            this.CulcImage();
        }
        /// <summary>
        /// The finalizer passes false, so it only marks the object disposed. It leaves the stream
        /// and the image alone, since they may already have been finalized.
        /// </summary>
        ~ImageWriter()
        {
            this.Dispose(false);
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposedValue = false;

        private WordprocessingDocument doc;

        /// <summary>
        /// Relationship id of the image part. AddImage sets it and GetBlipFill reads it.
        /// </summary>
        private string id;

        private System.Drawing.Image img;

        private MainDocumentPart mdp;

        private Stream s;

        /// <summary>
        /// Display width and height in EMU, fixed by CulcImage in the constructor.
        /// </summary>
        private int X;

        private int Y;

        /// <summary>
        /// Each call adds one more image part. AddImage must run before GetRun, because the blip
        /// embeds the id that AddImage sets and GetDocProperty counts the part it adds.
        /// </summary>
        public Run GetImage()
        {
            this.AddImage();
            return this.GetRun();
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls harmless.
            if (!disposedValue)
            {
                if (disposing)
                {
                    img.Dispose();
                    s.Dispose();
                }
                disposedValue = true;
            }
        }

        private void AddImage()
        {
            ImagePartType imagePartType = this.GetImageType();
            ImagePart imagePart = this.mdp.AddImagePart(imagePartType);
            // Rewinds because Image.FromStream in the constructor has already read the stream.
            // Without this, FeedData could copy a partial or empty image.
            this.s.Seek(0, SeekOrigin.Begin);
            imagePart.FeedData(this.s);
            this.id = this.mdp.GetIdOfPart(imagePart);
        }

        private void CulcImage()
        {
            // Maximum width: 5,486,400 EMU, which is 6 inches at 914,400 EMU per inch.
            int mxw = 5486400;
            var pu = System.Drawing.GraphicsUnit.Point;
            var rect = img.GetBounds(ref pu);
            // The bounds come back in pixels, turned into points at the image's resolution; 20
            // twips per point × 635 EMU per twip gives 12700 EMU per point. For example, 500 pt
            // becomes 6,350,000 EMU.
            double x = rect.Width * 72f / img.HorizontalResolution * 20f * 635f;
            var ns = 1.0;
            // Shrinks the width by 10% per step until it fits and records the same factor in ns,
            // so the height below keeps the aspect ratio. Example: an image 500 pt wide and 300 pt
            // high starts at 6,350,000 EMU wide. That becomes 5,715,000, then 5,143,500, with ns
            // at 0.81. The height becomes 3,810,000 × 0.81 = 3,086,100 EMU.
            while (x > mxw)
            {
                x *= 0.9;
                ns *= 0.9;
            }
            // The cast drops the fractional EMU.
            this.X = (int)x;
            var y = rect.Height * 72f / img.VerticalResolution * 20f * 635f * ns;
            this.Y = (int)y;
        }

        private Drawing.Pictures.BlipFill GetBlipFill()
        {
            var r = new Drawing.Pictures.BlipFill();
            // Embed links the picture to the image part through the relationship id from AddImage.
            var b = new Drawing.Blip() { Embed = this.id };
            var bel = new Drawing.BlipExtensionList();
            var be = new Drawing.BlipExtension() { Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}" };
            bel.Append(be);
            b.Append(bel);
            var sr = new Drawing.SourceRectangle();
            var ts = new Drawing.Stretch();
            // A Stretch holding an empty FillRectangle makes the image fill the whole shape.
            var fr = new Drawing.FillRectangle();
            ts.Append(fr);
            r.Append(b);
            r.Append(sr);
            r.Append(ts);
            return r;
        }

        private DocProperties GetDocProperty()
        {
            // AddImage has added this image's part, so the count gives each drawing its own id.
            return new DocProperties() { Id = (uint)this.mdp.ImageParts.Count(), Name = "画像", Description = "画像" };
        }
        private DocumentFormat.OpenXml.Wordprocessing.Drawing GetDrawing()
        {
            var d = new DocumentFormat.OpenXml.Wordprocessing.Drawing();
            var iln = this.GetInline();
            d.Append(iln);
            return d;
        }
        private EffectExtent GetEffectExtent()
        {
            return new EffectExtent { LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L };
        }
        private Extent GetExtent()
        {
            // This extent matches the Extents in GetShapeProperty, so the inline frame and the
            // picture have the same size.
            return new Drawing.Wordprocessing.Extent() { Cx = this.GetX(), Cy = this.GetY() };
        }
        private Drawing.Graphic GetGraphic()
        {
            var g = new Drawing.Graphic();
            var gd = this.GetGraphicData();
            g.Append(gd);
            return g;
        }
        private Drawing.GraphicData GetGraphicData()
        {
            var gd = new Drawing.GraphicData() { Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture" };
            var p = this.GetPicture();
            gd.Append(p);
            return gd;
        }

        private ImagePartType GetImageType()
        {
            // Compares the decoded format with each known one in turn. Any other format falls back
            // to the Bmp part type.
            if (ImageFormat.Jpeg.Equals(img.RawFormat))
            {
                return ImagePartType.Jpeg;
            }
            if (ImageFormat.Png.Equals(img.RawFormat))
            {
                return ImagePartType.Png;
            }
            if (ImageFormat.Gif.Equals(img.RawFormat))
            {
                return ImagePartType.Gif;
            }
            if (ImageFormat.Icon.Equals(img.RawFormat))
            {
                return ImagePartType.Icon;
            }
            if (ImageFormat.Tiff.Equals(img.RawFormat))
            {
                return ImagePartType.Tiff;
            }
            if (ImageFormat.Wmf.Equals(img.RawFormat))
            {
                return ImagePartType.Wmf;
            }
            if (ImageFormat.Emf.Equals(img.RawFormat))
            {
                return ImagePartType.Emf;
            }
            return ImagePartType.Bmp;
        }

        private Inline GetInline()
        {
            // Children are appended in the order the wp:inline schema sequence requires: extent,
            // effect extent, docPr, graphic frame properties, then graphic.
            var i = new Inline();
            var ex = this.GetExtent();
            var eex = this.GetEffectExtent();
            var dp = this.GetDocProperty();
            var nv = this.GetNVGFDP();
            var gh = this.GetGraphic();
            i.Append(ex);
            i.Append(eex);
            i.Append(dp);
            i.Append(nv);
            i.Append(gh);
            return i;
        }

        private Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties GetNVGFDP()
        {
            var nvgfdp = new Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties();
            // Locking the aspect ratio keeps the frame's proportions when it is resized.
            var gfl = new Drawing.GraphicFrameLocks { NoChangeAspect = true };
            nvgfdp.Append(gfl);
            return nvgfdp;
        }

        private Drawing.Pictures.NonVisualPictureProperties GetNVPP()
        {
            var np = new Drawing.Pictures.NonVisualPictureProperties();
            // The picture's own non-visual id is fixed at 0, unlike the DocProperties id, which is
            // numbered.
            var nd = new Drawing.Pictures.NonVisualDrawingProperties() { Id = 0U, Name = "画像", Description = "画像" };
            var nvpdp = new Drawing.Pictures.NonVisualPictureDrawingProperties();
            var picl = new Drawing.PictureLocks() { NoChangeAspect = true, NoChangeArrowheads = true };
            nvpdp.Append(picl);
            np.Append(nd);
            np.Append(nvpdp);
            return np;
        }
        private Drawing.Pictures.Picture GetPicture()
        {
            var p = new Drawing.Pictures.Picture();
            var nv = this.GetNVPP();
            var bf = this.GetBlipFill();
            var sp = this.GetShapeProperty();
            p.Append(nv);
            p.Append(bf);
            p.Append(sp);
            return p;
        }
        private Run GetRun()
        {
            Run rn = new Run();
            DocumentFormat.OpenXml.Wordprocessing.Drawing draw = this.GetDrawing();
            rn.Append(draw);
            return rn;
        }
        private Drawing.Pictures.ShapeProperties GetShapeProperty()
        {
            // Places the picture at offset 0 with the computed size, as a rectangle with no fill
            // and no outline.
            Drawing.Pictures.ShapeProperties sp = new Drawing.Pictures.ShapeProperties { BlackWhiteMode = Drawing.BlackWhiteModeValues.Auto };
            Drawing.Transform2D tc = new Drawing.Transform2D();
            Drawing.Offset offset = new Drawing.Offset { X = 0L, Y = 0L };
            Drawing.Extents ex = new Drawing.Extents { Cx = this.GetX(), Cy = this.GetY() };
            tc.Append(offset);
            tc.Append(ex);
            Drawing.PresetGeometry pre = new Drawing.PresetGeometry { Preset = Drawing.ShapeTypeValues.Rectangle };
            Drawing.AdjustValueList adjust = new Drawing.AdjustValueList();
            pre.Append(adjust);
            Drawing.NoFill nofill = new Drawing.NoFill();
            Drawing.Outline ou = new Drawing.Outline();
            Drawing.NoFill ounf = new Drawing.NoFill();
            ou.Append(ounf);
            sp.Append(tc);
            sp.Append(pre);
            sp.Append(nofill);
            sp.Append(ou);
            return sp;
        }
        private int GetX()
        {
            return this.X;
        }
        private int GetY()
        {
            return this.Y;
        }
    }
}
