/*
 * Parses a SMIL file into a typed body tree and answers range queries over it. All elements are
 * flattened in depth-first pre-order, the time containers are picked out, and a span between two
 * fragment IDs is cut from that sequence. Fragment strings such as "#par_5" are reduced to bare
 * IDs before they are compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3SmilDocument
    {
        private const string seq = "seq";
        private const string par = "par";
        private const string text = "text";
        private const string audio = "audio";
        private const string img = "img";
        private const string a = "a";

        private readonly XDocument xml;
        private readonly XNamespace nameSpace;

        public DAISY3SmilDocument(string src, Uri smilUri)
        {
            this.Uri = smilUri;
            this.xml = XDocument.Parse(src);
            // The body is looked up in the root's default namespace, so the body element must
            // share that namespace to be found.
            this.nameSpace = this.xml.Root.GetDefaultNamespace();
            var bodyName = nameSpace.GetName("body");
            var body = this.xml.Root.Element(bodyName);
            this.Body = new DAISY3SmilBodyElement(body, smilUri);
        }

        public Uri Uri { get; }
        public DAISY3SmilBodyElement Body { get; }

        public IList<IDAISY3SmilTimeContainer> GetTimeContainersFrom(string hash)
        {
            var id = GetId(hash);
            // Returns the matching container and every container after it in document order,
            // including those nested in later siblings; an unknown ID gives an empty list.
            return GetAllElement().OfType<IDAISY3SmilTimeContainer>().SkipWhile(e => e.ID != id).ToList();
        }

        public IList<IDAISY3SmilTimeContainer> GetTimeContainersTo(string hashTo)
        {
            var idTo = GetId(hashTo);
            // Returns the containers strictly before the match; if the ID never appears, every
            // container is returned.
            return GetAllElement().OfType<IDAISY3SmilTimeContainer>().TakeWhile(e => e.ID != idTo).ToList();
        }

        public IList<IDAISY3SmilTimeContainer> GetTimeContainersBetween(string hashFrom, string hashTo)
        {
            var idFrom = GetId(hashFrom);
            var idTo = GetId(hashTo);
            // From is inclusive and To is exclusive. If To occurs before From or not at all, the
            // list runs to the end.
            return GetAllElement().OfType<IDAISY3SmilTimeContainer>().SkipWhile(e => e.ID != idFrom).TakeWhile(e => e.ID != idTo).ToList();
        }

        public IEnumerable<IDAISY3SmilElement> GetAllElement()
        {
            return GetSubTree(this.Body);
        }

        /// <summary>
        /// Lazy pre-order walk that yields each element before its children; for example,
        /// body[seq[par[text, audio]]] yields body, seq, par, text, audio. Only time containers are
        /// descended into.
        /// </summary>
        private IEnumerable<IDAISY3SmilElement> GetSubTree(IDAISY3SmilElement e)
        {
            yield return e;
            if (e is IDAISY3SmilTimeContainer)
            {
                var t = e as IDAISY3SmilTimeContainer;
                foreach (var c in t.Children.SelectMany(c => GetSubTree(c)))
                {
                    yield return c;
                }
            }
        }

        private static string GetId(string hash)
        {
            // Leading hashes are removed, then surrounding whitespace, so "#p12 " becomes "p12".
            return hash.TrimStart('#').Trim();
        }
    }
}
