/*
 * Finds the pictures placed on one worksheet and reports which of them sit on a given cell. The
 * constructor follows the sheet's drawing references to their drawing parts. It turns every
 * one-cell and two-cell picture anchor into a cell rectangle and writes each picture's bytes to
 * the read cache, keeping only the returned URI. After that, GetImages, GetRight and GetBottom
 * only query the stored rectangles, which use the same zero-based column and row indices as the
 * anchor markers.
 */
namespace Cydevex.JukeDoX.Documents.Excel
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using DocumentFormat.OpenXml.Packaging;
    using _Drawing = DocumentFormat.OpenXml.Drawing;
    using _SS = DocumentFormat.OpenXml.Spreadsheet;

    internal class XlsxImageReader
    {
        private readonly IXlsxReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;
        private readonly XlsxImageSource[] ImageSources;
        private readonly WorksheetPart wspart;

        public XlsxImageReader(WorksheetPart wspart, IXlsxReaderSetting setting, IDocumentReadCacheService readcache)
        {
            this.setting = setting;
            this.readcache = readcache;
            this.wspart = wspart;
            var ids = this.GetIDs(wspart);
            var dps = this.GetPart(ids);
            // ToArray forces the lazy enumeration here, so every image cache write happens once
            // during construction and not on each query; the null filter drops anchors that could
            // not be resolved, so every stored source is non-null.
            this.ImageSources = this.GetImageSourecs(dps).Where(s => s != null).ToArray();
        }

        /// <summary>
        /// Right is one past the last covered column (X plus width), so a picture at column 1 with
        /// width 4 gives 5; with no pictures the result is 0, and GetBottom works the same way for
        /// rows.
        /// </summary>
        public int GetRight() => this.ImageSources.Any() ? this.ImageSources.Max(i => i.GetRight()) : 0;

        public int GetBottom() => this.ImageSources.Any() ? this.ImageSources.Max(i => i.GetBottom()) : 0;

        /// <summary>
        /// Several pictures can cover the same cell, and a picture spanning several cells matches
        /// each of them.
        /// </summary>
        public IEnumerable<Uri> GetImages(int col, int row) => this.ImageSources.Where(s => s.Check(col, row)).Select(s => s.GetUri());

        /// <summary>
        /// Returns null when the anchor holds no picture, when the picture's image part cannot be
        /// found, or when a marker is missing or not a number.
        /// </summary>
        private XlsxImageSource CreateImageSource(_Drawing.Spreadsheet.OneCellAnchor a, DrawingsPart dp)
        {
            var img = this.GetImagePart(a.GetFirstChild<_Drawing.Spreadsheet.Picture>(), dp);
            if (img == null) return null;
            try
            {
                var m = a.FromMarker;
                var uri = this.GetUri(img);
                // The marker column and row are zero-based. A one-cell anchor keeps only its start
                // cell, so the rectangle covers that one cell.
                var c = int.Parse(m.ColumnId.Text);
                var r = int.Parse(m.RowId.Text);
                var rect = new Rectangle(c, r, 1, 1);
                return new XlsxImageSource(uri, rect);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same null rules as the one-cell version, except that the end marker and its offsets must
        /// also be present and numeric.
        /// </summary>
        private XlsxImageSource CreateImageSource(_Drawing.Spreadsheet.TwoCellAnchor a, DrawingsPart dp)
        {
            var img = this.GetImagePart(a.GetFirstChild<_Drawing.Spreadsheet.Picture>(), dp);
            if (img == null) return null;
            try
            {
                var uri = this.GetUri(img);
                var fm = a.FromMarker;
                var tm = a.ToMarker;
                var c = int.Parse(fm.ColumnId.Text);
                var r = int.Parse(fm.RowId.Text);
                var tc = int.Parse(tm.ColumnId.Text);
                var tr = int.Parse(tm.RowId.Text);
                // Width and height are counted in cells, the end cell included when the image
                // reaches into it (a non-zero end offset). For example, from (1,2) to (4,6) with such
                // offsets gives a width of 4 and a height of 5, which covers columns 1 to 4 and rows
                // 2 to 6 for Contains.
                var w = tc - c + (long.Parse(tm.ColumnOffset.Text) > 0 ? 1 : 0);
                var h = tr - r + (long.Parse(tm.RowOffset.Text) > 0 ? 1 : 0);
                var rect = new Rectangle(c, r, w, h);
                return new XlsxImageSource(uri, rect);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The stream is closed as soon as the cache call returns; the URI it gives back is what
        /// GetImages later hands out.
        /// </summary>
        private Uri GetUri(ImagePart img)
        {
            using (var stream = img.GetStream())
            {
                return readcache.WriteImageCache(stream);
            }
        }

        /// <summary>
        /// An id that does not resolve, or that resolves to a part other than a drawing part,
        /// yields null, and GetPart then skips it.
        /// </summary>
        private DrawingsPart GetDrawingPart(string id)
        {
            try
            {
                var part = this.wspart.GetPartById(id);
                if (part is DrawingsPart) return part as DrawingsPart;
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Blank or missing relationship ids are dropped, and a sheet with no drawing element gives
        /// an empty array.
        /// </summary>
        private string[] GetIDs(WorksheetPart wsp)
        {
            var drawings = wsp.Worksheet.Elements<_SS.Drawing>();
            if (drawings.Any()) return drawings.Select(d => d?.Id?.Value).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
            return new string[0];
        }

        private ImagePart GetImagePart(_Drawing.Spreadsheet.Picture p, DrawingsPart dp)
        {
            // The blip embed id names a relationship inside the drawing part, not the worksheet; a
            // null picture or a missing id gives null.
            var id = p?.BlipFill?.Blip?.Embed?.Value;
            if (string.IsNullOrWhiteSpace(id)) return null;
            try
            {
                var part = dp.GetPartById(id);
                if (part is ImagePart) return part as ImagePart;
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private IEnumerable<XlsxImageSource> GetImageSourecs(IEnumerable<DrawingsPart> dps)
        {
            foreach (var dp in dps)
            {
                foreach (var c in dp.WorksheetDrawing.Elements())
                {
                    // An absolute anchor has no cell position, so it cannot be tied to a cell and
                    // is skipped; children that are none of the three anchor kinds produce
                    // nothing.
                    if (c is _Drawing.Spreadsheet.AbsoluteAnchor) continue;
                    if (c is _Drawing.Spreadsheet.OneCellAnchor) yield return this.CreateImageSource(c as _Drawing.Spreadsheet.OneCellAnchor, dp);
                    else if (c is _Drawing.Spreadsheet.TwoCellAnchor) yield return this.CreateImageSource(c as _Drawing.Spreadsheet.TwoCellAnchor, dp);
                }
            }
        }

        private IEnumerable<DrawingsPart> GetPart(string[] drawingIds)
        {
            foreach (var d in drawingIds)
            {
                var part = GetDrawingPart(d);
                if (part != null) yield return part;
            }
        }

        /// <summary>
        /// Pairs a cached image URI with the cell rectangle its anchor covers.
        /// </summary>
        private class XlsxImageSource
        {
            private readonly Uri image;
            private readonly Rectangle rectangle;

            public XlsxImageSource(Uri image, Rectangle rect)
            {
                this.image = image;
                this.rectangle = rect;
            }

            /// <summary>
            /// Rectangle.Contains treats the right and bottom edges as exclusive, so a one-cell
            /// rectangle at (3,5) matches only column 3, row 5.
            /// </summary>
            public bool Check(int column, int row) => this.rectangle.Contains(column, row);

            public Uri GetUri() => this.image;

            public int GetRight() => this.rectangle.Right;

            public int GetBottom() => this.rectangle.Bottom;
        }
    }
}
