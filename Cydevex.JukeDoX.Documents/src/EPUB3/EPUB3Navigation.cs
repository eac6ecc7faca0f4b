/*
 * One entry of a navigation table of contents: its label, the element it was read from, its nested
 * entries and, for links, the target URI.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using System;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    class EPUB3Navigation
    {
        readonly IHtmlListItemElement li;

        public EPUB3Navigation(IHtmlListItemElement li)
        {
            this.li = li;
        }

        public string Label { get; set; }
        /// <summary>
        /// Null when IsAnchor is false.
        /// </summary>
        public Uri Ref { get; set; }
        public bool IsAnchor { get; set; }
        public IElement ContentElement { get; set; }
        public IList<EPUB3Navigation> Children { get; set; }
    }
}
