/*
 * Parses an XHTML content document into id-keyed sections that chapters draw their text and images
 * from. The constructor parses the markup with AngleSharp, takes the title as the name, and cuts
 * the body at every HTML element carrying a non-blank id, so each section runs from one such
 * element to the next. Within a section, text and image nodes are grouped by their nearest block
 * container into paragraphs, and ruby text is kept, dropped or split according to the reader
 * setting. GetContent and GetContentsBetween hand out each section's block only once and return
 * empty blocks for repeats. GetRuby separately lists word and reading pairs from the document's
 * ruby markup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.Dom;
using AngleSharp.Html;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.EPUB;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    internal class EPUB3XHtmlDocument
    {
        /// <summary>
        /// The parsed document is kept so that GetRuby can search it after construction.
        /// </summary>
        private readonly IHtmlDocument html;
        private static readonly HtmlParser htmlPatser = new HtmlParser();

        private static class Parser
        {
            /// <summary>
            /// Tag names that bound a paragraph, matched against an element's TagName ignoring
            /// case.
            /// </summary>
            private static readonly List<string> ContainerTagName = GetContainerTagName().ToList();

            private static IEnumerable<string> GetContainerTagName()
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

            internal static string GetTitle(IHtmlDocument html)
            {
                // Returns the first title element's text, or null when there is none, in which
                // case the constructor falls back to a fixed name.
                var title = html.QuerySelector("title");
                return title?.TextContent;
            }

            public static XHTMLContentCollection Parse(IElement body, Uri uri, IEPUBReaderSetting setting)
            {
                var result = new XHTMLContentCollection();

                foreach(var c in GetTexts(body, uri, setting))
                {
                    result.Add(c);
                }

                return result;
            }

            /// <summary>
            /// Descendents yields nodes in document order, so sections come out in the order their
            /// id elements appear, and an id element nested inside another one ends the outer
            /// section where the inner one starts. For example, &lt;h1
            /// id="a"&gt;A&lt;/h1&gt;&lt;p&gt;x&lt;/p&gt;&lt;h2 id="b"&gt;B&lt;/h2&gt; gives
            /// section a with h1, "A", p and "x", and section b with h2, "B" and whatever follows.
            /// </summary>
            private static IEnumerable<XHTMLContent> GetTexts(IElement body, Uri uri, IEPUBReaderSetting setting)
            {
                //  idを持っているエレメントを取得する。
                var idElements = body.Descendents()
                    .Where(n => IsTargetElement(n))
                    .OfType<IHtmlElement>()
                    .ToArray();

                // A body with no ids becomes one section with its first child element (null when
                // that is not HTML or the body holds only text) as the start element.
                if (!idElements.Any())
                {
                    idElements = new IHtmlElement[]
                    {
                        body.FirstElementChild as IHtmlElement
                    };
                }

                for (int i = 0; i < idElements.Length; i++)
                {
                    var eFrom = idElements[i];
                    var j = i + 1;
                    var eTo = (j >= idElements.Length) ? null : idElements[j];

                    // Each section runs from its start element up to, but not including, the next
                    // start element; the first one starts at the top of the body, passing over
                    // blank text there, so text before it is kept, and for the last one, eTo is
                    // null and the rest of the body is taken.
                    var nodes = SliceNode(body, n => i > 0 ? n != eFrom : n is IText && n.TextContent.IsNullOrWhiteSpace(), n => n != eTo);
                    // SliceNode materialises the slice with ToArray, so its lambdas read i, eFrom
                    // and eTo before the loop moves on.
                    yield return GetContent(eFrom, nodes, uri, setting);
                }
            }

            private static bool IsTargetElement(INode item)
            {
                return item is IHtmlElement && !(item as IHtmlElement).Id.IsNullOrWhiteSpace();
            }

            private static INode[] SliceNode(IElement body, Func<INode, bool> condFrom, Func<INode, bool> condTo)
            {
                // Slicing runs over every descendant, elements and their text alike, so a
                // section's nodes include both an element and the text inside it; only text and
                // image nodes are used later.
                return body.Descendents()
                    .SkipWhile(n => condFrom(n))
                    .TakeWhile(n => condTo(n))
                    .ToArray();
            }

            private static XHTMLContent GetContent(IHtmlElement eFrom, INode[] nodes, Uri uri, IEPUBReaderSetting setting)
            {
                // Id comes from the start element, or is null for the single section of a body
                // without ids.
                var result = new XHTMLContent()
                {
                    Elenent = eFrom,
                    Id = eFrom?.Id,
                    Nodes = nodes,
                    Contents = new EPUB3ContentBlock(GetContents(nodes, uri, setting).ToList()),
                };
                return result;
            }

            private static IEnumerable<EPUB3ContentParagraph> GetContents(INode[] nodes, Uri uri, IEPUBReaderSetting setting)
            {
                // Groups text and image nodes by nearest container, so a container's text becomes
                // one paragraph, with nodes outside any container grouped under null.
                var groups = nodes.Where(n => n is IText || n is IHtmlImageElement).ToLookup(t => SelectNodeParent(t));

                // Lookup groups keep the order in which each container first appears, so the text
                // of a container interrupted by a nested container is merged. For example,
                // <div>a<p>b</p>c</div> gives one paragraph with "a" and "c", followed by one with
                // "b".
                foreach (var group in groups)
                {
                    var content = new EPUB3ContentParagraph();
                    foreach (var e in group)
                    {
                        if (e is IText)
                        {
                            var t = e as IText;
                            content.Add(GetTexts(t, setting));
                        }

                        else if (e is IHtmlImageElement)
                        {
                            var t = e as IHtmlImageElement;

                            // The image's source is kept only when it parses as an absolute URI,
                            // and the alt text is added after it as a text item, so an image whose
                            // source is not absolute leaves at most its alt text.
                            if (Uri.TryCreate(t.Source, UriKind.Absolute, out var img)) content.Add(img);
                            content.Add(t.AlternativeText);
                        }
                    }

                    yield return content;
                }
            }

            private static INode SelectNodeParent(INode arg)
            {
                // The walk starts from the node's parent element and stops at the first container,
                // or returns null once it passes the root.
                var p = arg?.ParentElement;
                while(true)
                {
                    if (p == null)
                    {
                        return null;
                    }
                    else if (IsContainer(p))
                    {
                        return p;
                    }
                    p = p.ParentElement;
                }
            }

            private static bool IsContainer(IElement p)
            {
                return ContainerTagName.Contains(p.TagName, StringComparer.OrdinalIgnoreCase);
            }

            private static string GetTexts(IText t, IEPUBReaderSetting setting)
            {
                // In this mode, text inside ruby, rt and rp passes through FixText like any other
                // text, so base text and readings run together.
                if (setting.EPUB3RubyMode == EPUB3RubyMode.DoNothing)
                {
                    //  ルビを無視する
                }
                else
                {
                    // Ruby parts skip FixText, so their tabs and newlines are kept as written.
                    if (IsInRuby(t))
                    {
                        return GetRubyText(t, setting);
                    }
                }
                return FixText(t.TextContent);
            }

            private static bool IsInRuby(IText it)
            {
                // Only the direct parent is checked, so text wrapped in another element inside
                // ruby, such as a span, counts as ordinary text.
                var p = it.ParentElement;
                var sc = StringComparer.InvariantCultureIgnoreCase;
                if (sc.Equals(p.TagName, TagNames.Ruby))
                {
                    return true;
                }
                if (sc.Equals(p.TagName, TagNames.Rb))
                {
                    return true;
                }
                if (sc.Equals(p.TagName, TagNames.Rt))
                {
                    return true;
                }
                if (sc.Equals(p.TagName, TagNames.Rp))
                {
                    return true;
                }
                return false;
            }

            private static string GetRubyText(IText it, IEPUBReaderSetting setting)
            {
                // For <ruby>X<rp>(</rp><rt>y</rt><rp>)</rp></ruby>, Word mode yields "X" and empty
                // strings for the rest, and Reading mode yields only "y". Any other mode returns
                // each part's text unchanged.
                switch (setting.EPUB3RubyMode)
                {
                    case EPUB3RubyMode.Word:
                        return GetRubyWord(it);
                    case EPUB3RubyMode.Reading:
                        return GetRubyReading(it);
                    default:
                        return it.Text;
                }
            }

            private static string GetRubyWord(IText it)
            {
                // Base text is text placed directly in ruby or in rb; text in rt and rp becomes
                // empty.
                var p = it.ParentElement;
                var sc = StringComparer.InvariantCultureIgnoreCase;
                if (sc.Equals(p.TagName, TagNames.Ruby))
                {
                    return it.Text;
                }
                if (sc.Equals(p.TagName, TagNames.Rb))
                {
                    return it.Text;
                }
                return string.Empty;
            }

            private static string GetRubyReading(IText it)
            {
                // Only rt text is kept, so base text and rp text become empty.
                var p = it.ParentElement;
                var sc = StringComparer.InvariantCultureIgnoreCase;
                if (sc.Equals(p.TagName, TagNames.Rt))
                {
                    return it.Text;
                }
                return string.Empty;
            }

            private static string FixText(string text)
            {
                // Tabs are removed before newlines are normalised to the system form.
                var result = text.Replace("\t", "");
                return result.NormalizeNewLine(NewLine.System);
            }
        }
        
        public EPUB3XHtmlDocument(string s, Uri uri, IEPUBReaderSetting setting)
        {
            html = htmlPatser.ParseDocument(s);
            // The base URL is set before the body is parsed into sections, so image sources
            // resolve against the document's URI; the absolute-URI check on images relies on this.
            html.BaseUrl.Href = uri.ToString();
            this.Uri = uri;

            var body = html.Body;

            this.Name = Parser.GetTitle(html) ?? "チャプター";
            this.Data = Parser.Parse(body, uri, setting);
        }

        public string Name { get; }

        public Uri Uri { get; }

        private XHTMLContentCollection Data { get; }

        /// <summary>
        /// Returns every section's block in document order without marking any of them as used.
        /// </summary>
        public IEnumerable<EPUB3ContentBlock> GetContent()
        {
            return Data.Select(d => d.Contents);
        }

        /// <summary>
        /// Trimming '#' from both ends lets "#a" and "a" find the same section.
        /// </summary>
        public EPUB3ContentBlock GetContent(string hash)
        {
            //  #を削除する。
            var id = hash.Trim(new char[] { '#' });

            var item = Data[id];

            // The section is marked used, so that when several chapters ask for it, only the first
            // one gets its text.
            if (!item.IsAlreadyUsed)
            {
                item.IsAlreadyUsed = true;
                return item.Contents;
            }
            else
            {
                //　参照する時,IsAlreadyUsedがtrueならば
                // Blockの中身は初期化しておく
                return new EPUB3ContentBlock();
            }
        }

        public IEnumerable<EPUB3ContentBlock> GetContentsBetween(string hashFrom, string hashTo)
        {
            // A null or blank id leaves that side open: with no from, the range starts at the
            // first section, and with no to, it runs to the last. With sections a, b and c, from
            // "#b" to "#c" yields only b, and from null to "#b" yields a, including any text
            // before a's element.
            var idFrom = hashFrom?.Trim(new char[] { '#' });
            var idTo = hashTo?.Trim(new char[] { '#' });

            // fromへシーク
            var e = Data.AsEnumerable();
            if (!string.IsNullOrWhiteSpace(idFrom))
            {
                // A from id that matches no section skips everything and gives no blocks, while an
                // unmatched to id takes every section after the start.
                e = e.SkipWhile(d => d.Id != idFrom);
            }

            // toの一つ手前まで
            if (!string.IsNullOrWhiteSpace(idTo))
            {
                e = e.TakeWhile(d => d.Id != idTo);
            }

            // Sections are marked used only as the sequence is enumerated, so a result that is
            // never enumerated claims nothing.
            foreach (var d in e)
            {
                if (!d.IsAlreadyUsed)
                {
                    d.IsAlreadyUsed = true;
                    yield return d.Contents;
                }
                else
                {
                    //　参照されている時,IsAlreadyUsedがtrueならばBlockの中身は初期化しておく
                    yield return new EPUB3ContentBlock();
                }
            }
        }

        public IEnumerable<RubyInfo> GetRuby()
        {
            // Searches the whole document, head included, and does not depend on the ruby mode
            // setting.
            var rubies = html.Descendents<IHtmlElement>()
                .Where(e => e.TagName.Equals(TagNames.Ruby, StringComparison.InvariantCultureIgnoreCase));

            foreach (var r in rubies)
            {
                yield return GetRubyInfo(r);
            }
        }

        private RubyInfo GetRubyInfo(IHtmlElement item)
        {
            return new RubyInfo()
            {
                Word = GetRubyWord(item),
                Reading = GetRubyReading(item),
            };
        }

        private string GetRubyWord(IHtmlElement item)
        {
            // GetElementsByTagName finds rb elements at any depth, and their direct text is
            // joined. For example, <ruby><rb>A</rb><rb>B</rb><rt>ab</rt></ruby> gives "AB".
            // Without rb, the ruby's own direct text is used.
            var elm = item.GetElementsByTagName(TagNames.Rb);
            if (elm.Any())
            {
                // SelectMany over each string yields its characters, which the empty join puts
                // back together.
                return string.Join("", elm.SelectMany(r => GetTextNodeValue(r)));
            }
            else
            {
                return GetTextNodeValue(item);
            }
        }

        private string GetRubyReading(IHtmlElement item)
        {
            var elm = item.GetElementsByTagName(TagNames.Rt);
            return string.Join("", elm.SelectMany(r => GetTextNodeValue(r)));
        }

        private string GetTextNodeValue(IElement e)
        {
            // Only direct child text nodes count, so text inside a nested element such as a span
            // is left out.
            return string.Join("", e.ChildNodes.OfType<IText>().Select(t => t.Text));
        }
    }
}
