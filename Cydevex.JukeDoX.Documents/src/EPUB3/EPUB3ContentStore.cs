/*
 * Content entries found by an id, each pairing an HTML element and its nodes with a content block
 * and a used flag, held in a collection keyed by Id.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    class XHTMLContent
    {
        public bool IsAlreadyUsed { get; set; }
        public IHtmlElement Elenent { get; set; }
        public string Id { get; set; }
        public INode[] Nodes { get; set; }
        public EPUB3ContentBlock Contents { get; set; }
    }

    class XHTMLContentCollection : KeyedCollection<string, XHTMLContent>
    {
        /// <summary>
        /// Each entry's Id is its key, so adding two entries with the same Id throws.
        /// </summary>
        protected override string GetKeyForItem(XHTMLContent item)
        {
            return item.Id;
        }
    }
}
