/*
 * Parses the navigation document's HTML and builds its entry tree in the constructor. The parser
 * first finds the nav element whose epub:type is "toc". It turns each li of that nav's first ol
 * into an entry, and it recurses into each item's own ol to build the children.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB3
{

    class EPUB3NavigationDocument
    {
        private readonly HtmlParser parser;
        private readonly IHtmlDocument html;

        public EPUB3NavigationDocument(string text, Uri naviUri)
        {
            this.parser = new HtmlParser();
            this.html = parser.ParseDocument(text);
            // Setting the base URL lets anchor Href values resolve against the navigation
            // document, so "text/ch1.xhtml#s1" in a nav at /OEBPS/nav.xhtml becomes an absolute
            // URI under /OEBPS/text/.
            html.BaseUrl.Href = naviUri.ToString();

            Uri = naviUri;
            // ToList runs the lazy parser now, while the parsed document is at hand, and fixes the
            // tree once.
            Navigation = Parser.Parse(html, Uri).ToList();
        }

        public Uri Uri { get; }

        public IList<EPUB3Navigation> Navigation { get; private set; }

        static class Parser
        {
            public static IEnumerable<EPUB3Navigation> Parse(IHtmlDocument doc, Uri docUri)
            {
                var body = GetTocNavElement(doc.Body);
                // This picks the first ol anywhere inside the toc nav in document order; only its
                // direct li children become top-level entries.
                var ol = body.QuerySelector("ol");
                foreach (var li in ol.Children.OfType<IHtmlListItemElement>())
                {
                    yield return CreateNav(li as IHtmlListItemElement, docUri);
                }
            }

            private static IElement GetTocNavElement(IHtmlElement body)
            {
                // The attribute must equal "toc" exactly; First throws when no such nav exists.
                return body.GetElementsByTagName("nav")
                    .First(e => e.GetAttribute("epub:type") == "toc");
            }

            private static EPUB3Navigation CreateNav(IHtmlListItemElement li, Uri docUri)
            {
                // Only an anchor that is a direct child of the item counts; an anchor nested
                // deeper is not taken as the link.
                var anchor = li.Children.OfType<IHtmlAnchorElement>().FirstOrDefault();
                // Entries with a link become anchors. Entries without one take their label from
                // the first child element, usually a heading or span, or from their own text when
                // they hold no element.
                if (anchor != null)
                {
                    return CreateNav(li, anchor as IHtmlAnchorElement, docUri);
                }
                else
                {
                    var span = li.FirstElementChild ?? li;
                    return CreateNav(li, span, docUri);
                }
            }

            private static EPUB3Navigation CreateNav(IHtmlListItemElement li, IHtmlAnchorElement a, Uri docUri)
            {
                return new EPUB3Navigation(li)
                {
                    Label = a.TextContent,
                    Ref = new Uri(a.Href),
                    ContentElement = a,
                    IsAnchor = true,
                    Children = GetSubNav(li, docUri).ToList()
                };
            }

            private static EPUB3Navigation CreateNav(IHtmlListItemElement li, IElement span, Uri docUri)
            {
                return new EPUB3Navigation(li)
                {
                    Label = span.TextContent,
                    Ref = null,
                    ContentElement = span,
                    IsAnchor = false,
                    Children = GetSubNav(li, docUri).ToList()
                };
            }

            private static IEnumerable<EPUB3Navigation> GetSubNav(IHtmlListItemElement li, Uri docUri)
            {
                // Only the first ol below this item is read, and only its direct li children
                // become child entries; with no ol the item has no children.
                var ol = li.QuerySelector("ol");
                if (ol == null) yield break;

                var children = ol.Children.OfType<IHtmlListItemElement>();
                foreach (var c in children)
                {
                    var child = c as IHtmlListItemElement;
                    yield return CreateNav(child, docUri);
                }
            }
        }
    }
}
