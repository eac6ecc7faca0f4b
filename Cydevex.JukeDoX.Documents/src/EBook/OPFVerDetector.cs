/*
 * Works out which OPF package format a document uses by parsing the whole text as XML and checking
 * the root element. The OEBPS 1.2 namespace test runs first, so such a package is never judged by
 * its version attribute. Otherwise the leading character of version decides: "2.0" gives Ver2,
 * "3.0" gives Ver3. A missing attribute becomes "" and gives Unknown.
 */
using System.IO;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.EBook
{
    /// <summary>
    /// OPF の版を見分ける。OEBPS 1.2 の名前空間なら OEBPS12(DAISY3)、ほかは package の version の先頭の数字。
    /// </summary>
    static class OPFVerDetector
    {
        private static readonly XNamespace oebps12Ns = XNamespace.Get("http://openebook.org/namespaces/oeb-package/1.0/");

        public static OPFVer Detect(string path)
        {
            return DetectText(File.ReadAllText(path));
        }

        public static OPFVer DetectText(string opf)
        {
            var root = XDocument.Parse(opf).Root;
            if (root.Name.Namespace == oebps12Ns)
            {
                return OPFVer.OEBPS12;
            }
            var version = root.GetAttributeValue("version") ?? "";
            if (version.StartsWith("2"))
            {
                return OPFVer.Ver2;
            }
            if (version.StartsWith("3"))
            {
                return OPFVer.Ver3;
            }
            return OPFVer.Unknown;
        }
    }
}
