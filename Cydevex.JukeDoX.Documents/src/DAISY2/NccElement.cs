/*
 * Wraps one NCC element by its first anchor. Text is the anchor's text, and Ref is its link. Ref
 * comes from the resolved Href, or in the two-argument constructor from path and fragment combined
 * with the NCC Uri, with level 1. The element must contain an anchor, or the constructor throws on
 * the null anchor.
 */
using System;
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal class NccElement
    {
        private readonly IHtmlElement htmlElement;
        private readonly Uri nccUri;

        public NccElement(IHtmlElement htmlElement, Uri nccUri, int level)
        {
            this.htmlElement = htmlElement;
            this.nccUri = nccUri;
            var anchor = htmlElement.Descendents<IHtmlAnchorElement>().FirstOrDefault();
            this.Ref = new Uri(anchor.Href);
            this.Text = anchor.Text;
            this.Level = level;
        }

        public NccElement(IHtmlElement htmlElement, Uri nccUri)
        {
            this.htmlElement = htmlElement;
            this.nccUri = nccUri;
            var anchor = htmlElement.Descendents<IHtmlAnchorElement>().FirstOrDefault();
            this.Ref = GetHref(anchor, nccUri);
            this.Text = anchor.Text;
            this.Level = 1;
        }

        public Uri Ref { get; }
        public string Text { get; }
        public int Level { get; }

        // get href
        private static Uri GetHref(IHtmlAnchorElement anchor, Uri nccUri)
        {
            try
            {
                // Path plus fragment: "/b/ch1.smil" and "#p1" give "/b/ch1.smil#p1"; any exception
                // here yields a null Ref.
                var relativeUri =
                    anchor.PathName +
                    anchor.Hash;

                return nccUri.Combine(relativeUri);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
