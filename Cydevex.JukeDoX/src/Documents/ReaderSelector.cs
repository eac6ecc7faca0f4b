/*
 * Knows the supported document formats, builds open-file dialog filters from their extensions, and
 * picks a reader for a path. One IDocumentType instance per format is created with the object, and
 * GetDocumentTypes and Select walk them in the same fixed order. Select returns a reader for the
 * first type whose IsSupported accepts the path, so when two types accept the same path the
 * earlier one wins, and it returns null when no type does. Every reader gets the read-cache
 * service passed in here, and all but the xdoc2txt reader also get the ReaderSetting.
 */
using Cydevex.JukeDoX.Documents.Excel;
using Cydevex.JukeDoX.Documents.Word;
using System;
using Cydevex.JukeDoX.Documents;
using System.Collections.Generic;
using System.Linq;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.EPUB2;
using Cydevex.JukeDoX.Documents.EPUB3;
using Cydevex.JukeDoX.Documents.PDF;
using Cydevex.JukeDoX.Documents.PowerPoint;
using Cydevex.JukeDoX.Documents.Reader;
using Cydevex.JukeDoX.Documents.Texts.CSV;
using Cydevex.JukeDoX.Documents.Texts.EML;
using Cydevex.JukeDoX.Documents.Texts.Text;
using Cydevex.JukeDoX.Documents.xdoc2txt;
using Cydevex.JukeDoX.Documents.DAISY3;
using Cydevex.JukeDoX.Documents.DAISY2;

namespace Cydevex.JukeDoX.Documents {
    public class ReaderSelector {


        private readonly ReaderSetting setting;
        private readonly IDocumentReadCacheService readcache;

        private readonly IDocumentType docx = new DocxDocumentType();
        private readonly IDocumentType xlsx = new XlsxDocumentType();
        private readonly IDocumentType pptx = new PptxDocumentType();
        private readonly IDocumentType pdf = new PdfDocumentType();
        private readonly IDocumentType epub3 = new EPUB3DocumentType();
        private readonly IDocumentType epub2 = new EPUB2DocumentType();
        private readonly IDocumentType daisy2 = new DAISY2DocumentType();
        private readonly IDocumentType daisy3 = new DAISY3DocumentType();
        private readonly IDocumentType eml = new EMLDocumentType();
        private readonly IDocumentType csv = new CSVDocumentType();
        private readonly IDocumentType text = new TextDocumentType();
        private readonly IDocumentType xdoc2txt = new Xdoc2txtDocumentType();

        /// <summary>
        /// Field initializers create the document types before this body runs, so GetDocumentTypes
        /// can already be used here.
        /// </summary>
        public ReaderSelector(ReaderSetting setting, IDocumentReadCacheService readcache) {
            this.setting = setting;
            this.readcache = readcache;
            // The combined filter is built first, with every extension of every type joined by
            // semicolons; it must exist before GetFilter runs because GetFilter yields it as its
            // first entry. The label is a fixed Japanese caption for all supported files.
            this.AllTypeFilter = Tuple.Create(
                      "全ての対応ファイル",
                      string.Join(";", this.GetDocumentTypes().SelectMany(t => t.Extensions))
            );

            // Materialized once, so the filter list is computed here and not on each access.
            this.AllFilter = this.GetFilter().ToArray();
        }

        public Tuple<string, string> AllTypeFilter { get; }
        public Tuple<string, string>[] AllFilter { get; }
        /// <summary>
        /// Yields the combined filter and then one (description, extensions) pair per type in
        /// GetDocumentTypes order; a type with extensions a and b gives the pattern "a;b".
        /// </summary>
        private IEnumerable<Tuple<string, string>> GetFilter() {
            yield return this.AllTypeFilter;
            foreach (IDocumentType type in this.GetDocumentTypes()) {
                var desc = type.Description;
                var filter = string.Join(";", type.Extensions);
                yield return Tuple.Create(desc, filter);
            }
        }

        public IEnumerable<IDocumentType> GetDocumentTypes() {
            yield return this.docx;
            yield return this.xlsx;
            yield return this.pptx;
            yield return this.pdf;
            yield return this.epub3;
            yield return this.epub2;
            yield return this.daisy2;
            yield return this.daisy3;
            yield return this.eml;
            yield return this.csv;
            yield return this.text;
            yield return this.xdoc2txt;
        }
        /// <summary>
        /// Creates a new reader on each call, and callers must handle null for an unsupported path.
        /// </summary>
        public IDocumentReader Select(string path) {
            if (this.docx.IsSupported(path)) {
                return new DocxReader(path, this.setting, this.readcache);
            }
            if (this.xlsx.IsSupported(path)) {
                return new XlsxReader(path, this.setting, this.readcache);
            }
            if (this.pptx.IsSupported(path)) {
                return new PptxReader(path, this.setting, this.readcache);
            }
            if (this.pdf.IsSupported(path)) {
                return new PDFReader(path, this.setting, this.readcache);
            }
            if (this.epub3.IsSupported(path)) {
                return new EPUB3Reader(path, this.setting, this.readcache);
            }
            if (this.epub2.IsSupported(path)) {
                return new EPUB2Reader(path, this.setting, this.readcache);
            }
            if (this.daisy2.IsSupported(path)) {
                return new DAISY2Reader(path, this.setting, this.readcache);
            }
            if (this.daisy3.IsSupported(path)) {
                return new DAISY3Reader(path, this.setting, this.readcache);
            }
            if (this.eml.IsSupported(path)) {
                return new EMLReader(path, this.setting, this.readcache);
            }
            if (this.csv.IsSupported(path)) {
                return new CSVReader(path, this.setting, this.readcache);
            }
            if (this.text.IsSupported(path)) {
                return new TextReader(path, this.setting, this.readcache);
            }
            // The last check; unlike the others, this reader is built without the ReaderSetting.
            if (this.xdoc2txt.IsSupported(path)) {
                return new Xdoc2txtReader(path, this.readcache);
            }
            return null;
        }

        /// <summary>
        /// True when the DAISY 2 or DAISY 3 type accepts the path; no other type is consulted.
        /// </summary>
        public bool IsSpecialFolder(string path) {
            if (this.daisy2.IsSupported(path)) {
                return true;
            }
            if (this.daisy3.IsSupported(path)) {
                return true;
            }
            return false;
        }
    }
}
