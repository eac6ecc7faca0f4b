/*
 * Checks that ReaderSelector maps each path to the matching reader type. Most formats are matched
 * by extension; EPUB is matched by the package version inside the zip, and DAISY by the contents
 * of a folder. Only the EPUB zips and the DAISY folders are written to disk. The other paths do
 * not exist, so their readers are expected from the name alone.
 */
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.DAISY2;
using Cydevex.JukeDoX.Documents.DAISY3;
using Cydevex.JukeDoX.Documents.EPUB2;
using Cydevex.JukeDoX.Documents.EPUB3;
using Cydevex.JukeDoX.Documents.Excel;
using Cydevex.JukeDoX.Documents.PDF;
using Cydevex.JukeDoX.Documents.PowerPoint;
using Cydevex.JukeDoX.Documents.Texts.CSV;
using Cydevex.JukeDoX.Documents.Texts.EML;
using Cydevex.JukeDoX.Documents.Word;
using Cydevex.JukeDoX.Documents.xdoc2txt;
using System;
using System.IO;
using Xunit;

namespace Cydevex.Tests
{
    public class SelectorTests
    {
        [Fact]
        public void ReaderSelectorPicksEachFormatsReader()
        {
            var dir = ReaderTestHelper.NewFolder();
            // Writes only a container and an empty package. The version attribute is the one thing
            // that differs between the two EPUBs.
            string Epub(string name, string version) => ReaderTestHelper.WriteZip(Path.Combine(dir, name),
                ("META-INF/container.xml", "<container xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles><rootfile full-path=\"book.opf\"/></rootfiles></container>"),
                ("book.opf", $"<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"{version}\"/>"));
            var daisy2 = Directory.CreateDirectory(Path.Combine(dir, "daisy2")).FullName;
            var daisy3 = Directory.CreateDirectory(Path.Combine(dir, "daisy3")).FullName;
            // A folder that holds ncc.html is expected to read as DAISY 2, whether the folder or
            // the ncc.html path itself is given.
            ReaderTestHelper.WriteFiles(daisy2, ("ncc.html", "<html/>"));
            // The DAISY 3 folder holds an OPF in the OEB package 1.0 namespace instead.
            ReaderTestHelper.WriteFiles(daisy3, ("book.opf", "<package xmlns=\"http://openebook.org/namespaces/oeb-package/1.0/\"/>"));
            var selector = new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache());

            var picks = new (string Path, Type Reader)[]
            {
                ("a.docx", typeof(DocxReader)), ("a.xlsx", typeof(XlsxReader)), ("a.pptx", typeof(PptxReader)),
                ("a.pdf", typeof(PDFReader)), (Epub("3.epub", "3.0"), typeof(EPUB3Reader)), (Epub("2.epub", "2.0"), typeof(EPUB2Reader)),
                (daisy2, typeof(DAISY2Reader)), (Path.Combine(daisy2, "ncc.html"), typeof(DAISY2Reader)), (daisy3, typeof(DAISY3Reader)),
                ("a.eml", typeof(EMLReader)), ("a.csv", typeof(CSVReader)), ("a.txt", typeof(Cydevex.JukeDoX.Documents.Texts.Text.TextReader)), ("a.rtf", typeof(Xdoc2txtReader)),
            };

            foreach (var pick in picks)
            {
                Assert.IsType(pick.Reader, selector.Select(Path.Combine(dir, pick.Path)));
            }
            // An unknown extension gives no reader at all.
            Assert.Null(selector.Select(Path.Combine(dir, "a.zzz")));
            // The DAISY folder counts as special, while a plain file path does not.
            Assert.True(selector.IsSpecialFolder(daisy2));
            Assert.False(selector.IsSpecialFolder(Path.Combine(dir, "a.txt")));
        }
    }
}
