/*
 * Reads a DAISY 2 NCC navigation file given as HTML text. The constructor parses it with
 * AngleSharp, points the document's base URL at the file's Uri, and fills Name and MetaData once.
 * The other methods query the parsed body lazily on each enumeration. GetSmilRefs yields every
 * body anchor's resolved link. GetNavigation, GetPageList and GetBlock wrap headings, spans and
 * divs as NccElement items with a level. PropertyParser turns known meta names into typed Property
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Cydevex.JukeDoX.Documents.MetaData;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal class NccDocument : IDaisy2SmilPresenter
    {
        /// <summary>
        /// One parser shared by every instance through a static field.
        /// </summary>
        private static readonly HtmlParser htmlPatser = new HtmlParser();
        private readonly IHtmlDocument html;

        public NccDocument(string s, Uri uri)
        {
            Uri = uri;
            var html = htmlPatser.ParseDocument(s);
            // With the base URL set, AngleSharp resolves each anchor's relative href against the
            // NCC file's location, so GetSmilRefs and NccElement get strings that new Uri accepts.
            html.BaseUrl.Href = uri.ToString();
            this.html = html;

            // get document title
            Name = GetTitle(html);

            // parse meta data
            this.MetaData = this.ParseMetaData().ToList();
        }

        public string Name { get; }
        public Uri Uri { get; }
        public IList<Property> MetaData { get; }

        // get elements
        public IEnumerable<Uri> GetSmilRefs()
        {
            // Every anchor anywhere in the body, in document order; each anchor yields one Uri, so
            // a SMIL file linked by several anchors appears once per anchor.
            var elements = this.html.Body.Descendents<IHtmlAnchorElement>();
            foreach (var anchor in elements)
            {
                // get smilref
                var href = anchor.Href;
                // new Uri(string) throws UriFormatException on a relative string, so this relies
                // on the base URL set in the constructor.
                yield return new Uri(href);
            }
        }

        public IEnumerable<NccElement> GetNavigation()
        {
            // Headings of every rank are taken, and the rank (h1 to h6) becomes the level.
            var navigations = this.html.Body.Descendents<IHtmlElement>()
                .Where(e => e is IHtmlHeadingElement);
            foreach (var navigation in navigations)
            {
                // create NccElement
                var item = new NccElement(navigation, this.Uri, int.Parse(navigation.LocalName.Substring(1)));
                yield return item;
            }
        }

        public IEnumerable<NccElement> GetPageList()
        {
            // Every span in the body becomes a level-1 item; a span with no anchor makes the
            // NccElement constructor throw.
            var navigations = this.html.Body.Descendents<IHtmlElement>()
                .Where(e => e is IHtmlSpanElement);
            foreach (var navigation in navigations)
            {
                // create NccElement
                var item = new NccElement(navigation, this.Uri, 1);
                yield return item;
            }
        }

        public IEnumerable<NccElement> GetBlock()
        {
            // Same as GetPageList, but for div elements.
            var navigations = this.html.Body.Descendents<IHtmlElement>()
                .Where(e => e is IHtmlDivElement);
            foreach (var navigation in navigations)
            {
                // create NccElement
                var item = new NccElement(navigation, this.Uri, 1);
                yield return item;
            }
        }

        // get title
        private static string GetTitle(IHtmlDocument html)
        {
            // First title element in the head, or null; its text is used as is, without trimming.
            var title = html.Head.QuerySelector("title");
            return title?.TextContent;
        }

        // parse ncc
        private IEnumerable<Property> ParseMetaData()
        {
            var meta = this.html.Head.Descendents<IHtmlMetaElement>();

            // title
            yield return new Property(
                "Title",
                PropertyType.Title,
                GetTitle(this.html));

            // property
            foreach (var element in meta)
            {
                // GetAttribute gives null for a missing attribute; a null name falls to the switch
                // default and the meta tag is skipped.
                var name = element.GetAttribute("name");
                var content = element.GetAttribute("content");
                var property = PropertyParser.GetTemplate(name);
                // Only names the switch knows produce a property; meta tags with any other name,
                // or with no name attribute, are dropped.
                if (property != null)
                {
                    // Each template is a new Property, so setting its Value here touches no other
                    // entry; a missing content attribute passes null.
                    property.Value = content;
                    yield return property;
                }
            }
        }

        /// <summary>
        /// Maps an NCC meta name to a new Property carrying that name and its PropertyType, or to
        /// null for any other name.
        /// </summary>
        private static class PropertyParser
        {
            public static Property GetTemplate(string name)
            {
                // Matching is exact and case-sensitive: "dc:creator" maps to DcCreator, but
                // "DC:Creator" or "dc:creator " returns null.
                switch (name)
                {
                    case "dc:contributor":
                        return new Property(name, PropertyType.DcContributor);
                    case "dc:creator":
                        return new Property(name, PropertyType.DcCreator);
                    case "dc:coverage":
                        return new Property(name, PropertyType.DcCoverage);
                    case "dc:date":
                        return new Property(name, PropertyType.DsDate);
                    case "dc:description":
                        return new Property(name, PropertyType.DcDescription);
                    case "dc:format":
                        return new Property(name, PropertyType.DcFormat);
                    case "dc:identifier":
                        return new Property(name, PropertyType.DcIdentifier);
                    case "dc:language":
                        return new Property(name, PropertyType.DcLanguage);
                    case "dc:publisher":
                        return new Property(name, PropertyType.DcPublisher);
                    case "dc:relation":
                        return new Property(name, PropertyType.DcRelation);
                    case "dc:rights":
                        return new Property(name, PropertyType.DcRights);
                    case "dc:source":
                        return new Property(name, PropertyType.DcSource);
                    case "dc:subject":
                        return new Property(name, PropertyType.DcSubject);
                    case "dc:title":
                        return new Property(name, PropertyType.DcTitle);
                    case "dc:type":
                        return new Property(name, PropertyType.DcType);
                    case "ncc:charset":
                        return new Property(name, PropertyType.NccCharset);
                    case "ncc:depth":
                        return new Property(name, PropertyType.NccDepth);
                    case "ncc:files":
                        return new Property(name, PropertyType.NccFiles);
                    case "ncc:footnotes":
                        return new Property(name, PropertyType.NccFootnotes);
                    case "ncc:generator":
                        return new Property(name, PropertyType.NccGenerator);
                    case "ncc:kByteSize":
                        return new Property(name, PropertyType.NccKByteSize);
                    case "ncc:maxPageNormal":
                        return new Property(name, PropertyType.NccMaxPageNormal);
                    case "ncc:multimediaType":
                        return new Property(name, PropertyType.NccMultimediaType);
                    case "ncc:narrator":
                        return new Property(name, PropertyType.NccNarrator);
                    case "ncc:pageFront":
                        return new Property(name, PropertyType.NccPageFront);
                    case "ncc:pageNormal":
                        return new Property(name, PropertyType.NccPageNormal);
                    case "ncc:pageSpecial":
                        return new Property(name, PropertyType.NccPageSpecial);
                    case "ncc:prodNotes":
                        return new Property(name, PropertyType.NccProdNotes);
                    case "ncc:producer":
                        return new Property(name, PropertyType.NccProducer);
                    case "ncc:producedDate":
                        return new Property(name, PropertyType.NccProducedDate);
                    case "ncc:revision":
                        return new Property(name, PropertyType.NccRevision);
                    case "ncc:revisionDate":
                        return new Property(name, PropertyType.NccRevisionDate);
                    case "ncc:setInfo":
                        return new Property(name, PropertyType.NccSetInfo);
                    case "ncc:sidebars":
                        return new Property(name, PropertyType.NccSidebars);
                    case "ncc:sourceDate":
                        return new Property(name, PropertyType.NccSourceDate);
                    case "ncc:sourceEdition":
                        return new Property(name, PropertyType.NccSourceEdition);
                    case "ncc:sourcePublisher":
                        return new Property(name, PropertyType.NccSourcePublisher);
                    case "ncc:sourceRights":
                        return new Property(name, PropertyType.NccSourceRights);
                    case "ncc:sourceTitle":
                        return new Property(name, PropertyType.NccSourceTitle);
                    case "ncc:tocItems":
                        return new Property(name, PropertyType.NccTocItems);
                    case "ncc:totalTime":
                        return new Property(name, PropertyType.NccTotalTime);
                    default:
                        return null;
                }
            }
        }
    }
}
