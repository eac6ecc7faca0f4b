/*
 * Opens the EPUB zip, reads container.xml to find the OPF path, and classifies the OPF with
 * OPFVerDetector. Each IsVer2 or IsVer3 call reopens and rereads the archive.
 */
using Cydevex.IO;
using Cydevex.JukeDoX.Documents.EBook;

namespace Cydevex.JukeDoX.Documents.EPUB
{
    /// <summary>
    /// EPUB の版を、container.xml が指す OPF の package の version で見分ける。
    /// </summary>
    static class EPUBVersionChecker
    {
        public static bool IsVer2(string path)
        {
            return GetVersion(path) == EPUBVer.Ver2;
        }

        public static bool IsVer3(string path)
        {
            return GetVersion(path) == EPUBVer.Ver3;
        }

        private static EPUBVer GetVersion(string path)
        {
            using (var zip = new ZipDecompressor(path).Decompress())
            {
                string container;
                // A missing container.xml makes ZipWrappter.Open throw FileNotFoundException, so a
                // zip that is not an EPUB fails here rather than returning Unknown.
                using (var s = zip.Open("META-INF/container.xml"))
                {
                    container = s.ReadAsText();
                }
                using (var s = zip.Open(new ContainerDocument(container).GetRootFilePath()))
                {
                    var ver = OPFVerDetector.DetectText(s.ReadAsText());
                    // An OEBPS12 result, like any other, maps to Unknown here.
                    return ver == OPFVer.Ver2 ? EPUBVer.Ver2 : ver == OPFVer.Ver3 ? EPUBVer.Ver3 : EPUBVer.Unknown;
                }
            }
        }
    }
}
