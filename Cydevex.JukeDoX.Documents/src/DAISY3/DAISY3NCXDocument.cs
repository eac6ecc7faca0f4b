/*
 * Parses an NCX navigation file and turns the top-level navPoint entries of its navMap into
 * DAISY3NavPoint objects. Each object is built by DAISY3NavPoint.Parser, which is given the NCX
 * URI. All parsing happens eagerly in the constructor. The text must therefore be well-formed XML
 * whose root has a navMap child in the NCX namespace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3NCXDocument
    {
        private static class NCXReader
        {
            /// <summary>
            /// Element names match only when they sit in this namespace; unqualified elements are
            /// not found.
            /// </summary>
            private static readonly XNamespace ncx = XNamespace.Get("http://www.daisy.org/z3986/2005/ncx/");
            private static readonly XName navMap = ncx.GetName("navMap");
            private static readonly XName navPoint = ncx.GetName("navPoint");
            private static readonly XName pageList = ncx.GetName("pageList");
            private static readonly XName pageTarget = ncx.GetName("pageTarget");
            private static readonly XName navList = ncx.GetName("navList");
            private static readonly XName navTarget = ncx.GetName("navTarget");
            private static readonly XName content = ncx.GetName("content");

            /// <summary>
            /// Returns only the direct navPoint children of navMap; nested navPoints are left
            /// inside their parent elements.
            /// </summary>
            public static IEnumerable<XElement> GetTopNavPoints(XDocument doc)
            {
                return doc.Root.Element(navMap).Elements(navPoint);
            }

            public static IEnumerable<XElement> GetNavPoints(XElement e)
            {
                return e.Elements(navPoint);
            }
        }

        private readonly XDocument doc;
        private readonly Uri ncxUri;

        public DAISY3NCXDocument(string t, Uri uri)
        {
            this.doc = XDocument.Parse(t);
            this.ncxUri = uri;
            this.RootNavPoints = NCXReader.GetTopNavPoints(doc).Select(e => DAISY3NavPoint.Parser.Parse(e, uri)).ToArray();
        }

        public DAISY3NavPoint[] RootNavPoints { get; }
    }
}
