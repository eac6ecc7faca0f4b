/*
 * Parses one XHTML content document with AngleSharp and turns its body into sections, each
 * starting at an element with a non-blank id, whose text and image nodes become a block of
 * paragraphs. The sections sit in a collection keyed by id, and each carries a one-shot flag.
 * GetContent(hash) and GetContentsBetween return a section's real block only the first time and an
 * empty block after that, while GetContent() returns all blocks without touching the flags. Ruby
 * text is kept, reduced to its base word or reduced to its reading, as the reader setting says,
 * and GetRuby separately pairs each ruby element's base text with its reading.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html;
using AngleSharp.Html.Parser;
using Cydevex.JukeDoX.Documents.EPUB;
using Cydevex.JukeDoX.Documents.Ruby;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    partial class EPUB2XHtmlDocument : IEPUB2ContentDocument
    {
        /// <summary>
        /// A single parser instance serves every document built by this class.
        /// </summary>
        private static readonly HtmlParser htmlPatser = new HtmlParser();

        public EPUB2XHtmlDocument(string s, Uri uri, IEPUBReaderSetting setting)
        {
            this.html = htmlPatser.ParseDocument(s);

            // The base URL is set to the document's own location so relative image sources resolve
            // to absolute URIs; the parser takes an image's source only as an absolute Uri.
            this.html.BaseUrl.Href = uri.ToString();

            this.Uri = uri;

            var body = this.html.Body;

            // The fallback applies only when no title element exists; an empty title element gives
            // an empty name.
            this.Name = Parser.GetTitle(this.html) ?? "チャプター";

            this.Data = Parser.Parse(body, uri, setting);
        }

        private readonly IHtmlDocument html;

        public string Name { get; }
        public Uri Uri { get; }

        private XHTMLContentCollection Data { get; }

        /// <summary>
        /// Returns every section's block in document order without reading or setting
        /// IsAlreadyUsed, so later hash requests still get those blocks.
        /// </summary>
        public IEnumerable<EPUB2ContentBlock> GetContent()
        {
            return this.Data.Select(d => d.Contents);
        }

        public EPUB2ContentBlock GetContent(string hash)
        {
            // Leading and trailing '#' are removed, so "#ch1" and "ch1" find the same section; an
            // id with no section makes the indexer throw KeyNotFoundException.
            var id = hash.Trim('#');

            var item = this.Data[id];

            // The first request takes the real block and marks the section; any repeat gets a new
            // empty block, so overlapping requests emit a section's text only once.
            if(!item.IsAlreadyUsed)
            {
                item.IsAlreadyUsed = true;

                return item.Contents;
            }

            return new EPUB2ContentBlock();
        }

        public IEnumerable<EPUB2ContentBlock> GetContentsBetween(string hashFrom, string hashTo)
        {
            // A null or blank bound leaves the range open on that side.
            var idFrom = hashFrom?.Trim('#');
            var idTo = hashTo?.Trim('#');

            IEnumerable<XHTMLContent> collection = this.Data.AsEnumerable();

            if (!string.IsNullOrWhiteSpace(idFrom))
            {
                // The start section is included: sections are skipped until one whose id equals
                // idFrom, and if none does, nothing is returned.
                collection = collection.SkipWhile(e => e.Id != idFrom);
            }

            if (!string.IsNullOrWhiteSpace(idTo))
            {
                // The end section is excluded: with sections a, b, c, d, from "#b" to "#d" yields
                // b and c, and an idTo that matches nothing runs to the last section.
                collection = collection.TakeWhile(e => e.Id != idTo);
            }

            // Being an iterator, the method sets flags only as the caller enumerates, and a used
            // section still yields an empty block, keeping one entry per section in range.
            foreach (var item in collection)
            {
                if (!item.IsAlreadyUsed)
                {
                    item.IsAlreadyUsed = true;

                    yield return item.Contents;
                }
                else
                {
                    yield return new EPUB2ContentBlock();
                }
            }
        }

        public IEnumerable<RubyInfo> GetRuby()
        {
            // Searches every element of the parsed document, not only the id sections, and ignores
            // the one-shot flags; tag names are compared ignoring case.
            var es = this.html.Descendents<IHtmlElement>().Where(e => e.TagName.Equals(TagNames.Ruby, StringComparison.InvariantCultureIgnoreCase));

            foreach (var item in es)
            {
                yield return GetRubyInfo(item);
            }
        }

        private RubyInfo GetRubyInfo(IHtmlElement item)
        {
            return new RubyInfo() { Word = GetRubyWord(item), Reading = GetRubyReading(item) };
        }

        /// <summary>
        /// With
        /// &lt;ruby&gt;漢&lt;rp&gt;(&lt;/rp&gt;&lt;rt&gt;かん&lt;/rt&gt;&lt;rp&gt;)&lt;/rp&gt;&lt;/ruby&gt;
        /// there is no rb, so the word is the ruby's own direct text, "漢"; text inside rt and rp is
        /// not a direct child and is left out. SelectMany over strings yields characters, which
        /// Concat joins back into one string.
        /// </summary>
        private string GetRubyWord(IHtmlElement item)
        {
            var rbs = item.GetElementsByTagName(TagNames.Rb);

            if (rbs.Any())
            {
                return string.Concat(rbs.SelectMany(rb => GetTextNodeValue(rb)));
            }

            return GetTextNodeValue(item);
        }

        /// <summary>
        /// Joins the direct text of every rt descendant; for the example above this gives "かん".
        /// </summary>
        private string GetRubyReading(IHtmlElement item)
        {
            var rts = item.GetElementsByTagName(TagNames.Rt);

            return string.Concat(rts.SelectMany(rt => GetTextNodeValue(rt)));
        }

        /// <summary>
        /// Only immediate text children count, so text inside a nested element such as a span is
        /// dropped.
        /// </summary>
        private string GetTextNodeValue(IElement e)
        {
            return string.Concat(e.ChildNodes.OfType<IText>().Select(t => t.Text));
        }

        static partial class Parser
        {
            /// <summary>
            /// Built once; only membership matters, through IsContainer, so the order of the list
            /// has no effect.
            /// </summary>
            static readonly List<string> ContainerTagName = GetContainerTagName().ToList();


            static IEnumerable<string> GetContainerTagName()
            {
                yield return TagNames.Address;
                yield return TagNames.Article;
                yield return TagNames.Address;
                yield return TagNames.Aside;
                yield return TagNames.BlockQuote;
                yield return TagNames.Div;
                yield return TagNames.Dl;
                yield return TagNames.Fieldset;
                yield return TagNames.Figure;
                yield return TagNames.Footer;
                yield return TagNames.Form;
                yield return TagNames.Header;
                yield return TagNames.Hr;
                yield return TagNames.Main;
                yield return TagNames.Menu;
                yield return TagNames.Nav;
                yield return TagNames.Ol;
                yield return TagNames.P;
                yield return TagNames.Pre;
                yield return TagNames.Section;
                yield return TagNames.Table;
                yield return TagNames.Ul;
            }

            public static string GetTitle(IHtmlDocument html)
            {
                return html.QuerySelector("title")?.TextContent;
            }

            /// <summary>
            /// Each element with a non-blank id starts a section that runs, in document order, up
            /// to the next such element. Nodes before the first id element belong to the first
            /// section, but for blank text at the top of the body. Without any id, one section holds
            /// the whole body, and its start element is the body's first element child (null when
            /// the body holds only text).
            /// </summary>
            static IEnumerable<XHTMLContent> GetTexts(IElement body, Uri uri, IEPUBReaderSetting setting)
            {
                // Descendents walks the body in document order, so an id element nested inside
                // another ends the outer section where the inner one starts.
                var idElements = body.Descendents().Where(n => IsTargetElement(n)).OfType<IHtmlElement>().ToArray();

                if (!idElements.Any())
                {
                    idElements = new[] { body.FirstElementChild as IHtmlElement };
                }

                for (int i = 0; i < idElements.Length; i++)
                {
                    var eFrom = idElements[i];

                    var next = i + 1;

                    var eTo = next >= idElements.Length ? null : idElements[next];

                    // ToArray runs the query at once, while i, eFrom and eTo still hold this
                    // round's values; the body is walked again from its start for each section.
                    var nodes = body.Descendents().SkipWhile(n => i > 0 ? n != eFrom : n is IText && string.IsNullOrWhiteSpace(n.TextContent)).TakeWhile(n => n != eTo).ToArray();

                    yield return GetContent(eFrom, nodes, uri, setting);
                }
            }

            private static bool IsTargetElement(INode item)
            {
                return (item is IHtmlElement) && !string.IsNullOrWhiteSpace((item as IHtmlElement).Id);
            }

            /// <summary>
            /// Id is null when eFrom is null, as in the text-only body case; the block is built
            /// here, once, from the section's nodes.
            /// </summary>
            private static XHTMLContent GetContent(IHtmlElement eFrom, INode[] nodes, Uri uri, IEPUBReaderSetting setting)
            {
                return new XHTMLContent()
                {
                    Elenent = eFrom,
                    Id = eFrom?.Id,
                    Nodes = nodes,
                    Contents = new EPUB2ContentBlock(GetContents(nodes, uri, setting).ToList())
                };
            }

            static IEnumerable<EPUB2ContentParagraph> GetContents(INode[] nodes, Uri uri, IEPUBReaderSetting setting)
            {
                // Groups text and image nodes by nearest container ancestor, and the groups keep
                // their first-appearance order. Nodes with no container ancestor all share the null key
                // and form one paragraph.
                var groups = nodes.Where(n => n is IText || n is IHtmlImageElement).ToLookup(SelectNodeParent);

                // One paragraph per container, in order of first appearance: with
                // <div>x<p>y</p>z</div> the div's paragraph holds "x" and "z" and comes before the
                // p's paragraph holding "y".
                foreach (var group in groups)
                {
                    var para = new EPUB2ContentParagraph();

                    foreach (var node in group)
                    {
                        if (node is IText)
                        {
                            var iText = node as IText;
                            // The string may be empty when a ruby mode drops this text.
                            para.Add(GetTexts(iText, setting));
                        }
                        else if (node is IHtmlImageElement)
                        {
                            var img = node as IHtmlImageElement;
                            // A source that does not parse as an absolute URI adds nothing, but
                            // the alternative text is added either way, right after any URI.
                            if (Uri.TryCreate(img.Source, UriKind.Absolute, out var imgUri)) para.Add(imgUri);
                            para.Add(img.AlternativeText);
                        }
                    }

                    yield return para;
                }
            }

            /// <summary>
            /// Starts at the node's parent, so an image never counts as its own container, and
            /// climbs until a container tag is found. Text in a span inside a p maps to the p, and
            /// text whose ancestors include no container, such as text placed straight in body,
            /// maps to null.
            /// </summary>
            private static INode SelectNodeParent(INode arg)
            {
                var e = arg?.ParentElement as IElement;

                while (true)
                {
                    if (e == null)
                    {
                        return null;
                    }
                    else if (IsContainer(e))
                    {
                        return e;
                    }
                    else
                    {
                        e = e.ParentElement as IElement;
                    }
                }
            }

            private static bool IsContainer(IElement p)
            {
                // Compared ignoring case because DOM tagName is upper-case for HTML elements while
                // the tag name constants are lower-case.
                return ContainerTagName.Contains(p.TagName, StringComparer.OrdinalIgnoreCase);
            }

            static string GetTexts(IText t, IEPUBReaderSetting setting)
            {
                // In DoNothing mode ruby text goes through FixText like any other text; in the
                // other modes GetRubyText returns it without FixText, so tabs there are kept.
                if (setting.EPUB3RubyMode != EPUB3RubyMode.DoNothing && IsInRuby(t))
                {
                    return GetRubyText(t, setting);
                }

                return FixText(t.TextContent);
            }

            static bool IsInRuby(IText it)
            {
                // Only the direct parent is checked: text in an rb inside ruby counts, but text in
                // a span inside rt does not.
                var p = it.ParentElement;

                var cmp = StringComparer.InvariantCultureIgnoreCase;

                if (cmp.Equals(p.TagName, TagNames.Ruby))
                {
                    return true;
                }

                if (cmp.Equals(p.TagName, TagNames.Rb))
                {
                    return true;
                }

                if (cmp.Equals(p.TagName, TagNames.Rt))
                {
                    return true;
                }

                if (cmp.Equals(p.TagName, TagNames.Rp))
                {
                    return true;
                }

                return false;
            }

            static string GetRubyText(IText it, IEPUBReaderSetting setting)
            {
                // For <ruby>漢字<rp>(</rp><rt>かんじ</rt><rp>)</rp></ruby>, Word keeps "漢字" and returns
                // empty strings for the rp and rt text, while Reading keeps only "かんじ"; any other
                // mode returns each text unchanged.
                switch (setting.EPUB3RubyMode)
                {
                    case EPUB3RubyMode.Word:
                        return GetRubyWord(it);


                    case EPUB3RubyMode.Reading:
                        return GetRubyReading(it);

                    default:
                        break;
                }

                return it.Text;
            }

            private static string GetRubyWord(IText it)
            {
                var p = it.ParentElement;

                var cmp = StringComparer.InvariantCultureIgnoreCase;

                if (cmp.Equals(p.TagName, TagNames.Ruby))
                {
                    return it.Text;
                }

                if (cmp.Equals(p.TagName, TagNames.Rb))
                {
                    return it.Text;
                }

                return string.Empty;
            }

            private static string GetRubyReading(IText it)
            {
                var p = it.ParentElement;

                var cmp = StringComparer.InvariantCultureIgnoreCase;

                if (cmp.Equals(p.TagName, TagNames.Rt))
                {
                    return it.Text;
                }

                return string.Empty;
            }

            static string FixText(string text)
            {
                // Removes every tab, then line breaks are normalized with NewLine.System.
                return text.Replace("\t", "").NormalizeNewLine(NewLine.System);
            }
        }
    }


    /// <summary>
    /// One section: its starting element, its id, the raw nodes it covers, the block built from
    /// them, and the flag that lets the block be handed out once.
    /// </summary>
    class XHTMLContent
    {
        public bool IsAlreadyUsed { get; set; }
        public IHtmlElement Elenent { get; set; }
        public string Id { get; set; }
        public INode[] Nodes { get; set; }
        public EPUB2ContentBlock Contents { get; set; }
    }

    class XHTMLContentCollection : KeyedCollection<string, XHTMLContent>
    {
        /// <summary>
        /// A null Id, which arises when the body has no id element and no element child, stays in
        /// the list but cannot be looked up by key; adding a second item whose Id is already
        /// present throws ArgumentException.
        /// </summary>
        protected override string GetKeyForItem(XHTMLContent item)
        {
            return item.Id;
        }
    }
}
