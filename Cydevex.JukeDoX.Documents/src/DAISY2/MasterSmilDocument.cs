/*
 * Parses a master SMIL file and lists the SMIL files it names. Each ref element directly under
 * body yields its src resolved against the master file's URI, so a master at /master.smil with src
 * a.smil gives /a.smil under the same root. Results are produced lazily in document order, and a
 * ref without src throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal class MasterSmilDocument : IDaisy2SmilPresenter
    {
        readonly XNamespace nameSpace;

        public MasterSmilDocument(string src, Uri smilUri)
        {
            this.Document = XDocument.Parse(src);
            this.Uri = smilUri;
            this.nameSpace = Document.Root.GetDefaultNamespace();
        }

        public Uri Uri { get; }

        public XDocument Document { get; }

        public IEnumerable<Uri> GetSmilRefs()
        {
            var bodyName = nameSpace.GetName("body");
            var bodyElem = Document.Root.Element(bodyName);
            var refName = nameSpace.GetName("ref");
            var refs = bodyElem.Elements(refName);
            foreach (var refElem in refs)
            {
                yield return Parse(refElem);
            }
        }

        private Uri Parse(XElement item)
        {

            var src = item.Attribute(XNamespace.None.GetName("src")).Value;
            return new Uri(this.Uri, src);
        }
    }
}
