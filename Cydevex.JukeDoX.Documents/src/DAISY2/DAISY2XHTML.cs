/*
 * Parses a DAISY 2 text document with AngleSharp and cuts its body into sections, one for each
 * HTML element with a non-blank id. Each section runs from that element up to the next such
 * element in document order. A section's text nodes and images are grouped into paragraphs by
 * their nearest block-level ancestor and stored in a collection keyed by id. GetContent hands out
 * a section's paragraphs the first time its id is asked for and an empty block after that, so a
 * section referenced by several SMIL items is delivered once.
 */
using AngleSharp.Html.Parser;
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal class DAISY2XHTML
    {
        static readonly HtmlParser htmlPatser = new HtmlParser();
        private readonly IHtmlDocument html;

        public DAISY2XHTML(string s, Uri uri)
        {
            html = htmlPatser.ParseDocument(s);
            html.BaseUrl.Href = uri.ToString();
            this.Uri = uri;

            var body = html.Body;
            this.Data = Parser.Parse(body, uri);
        }

        public Uri Uri { get; }

        XHTMLContentCollection Data { get; }

        /// <summary>
        /// The hash is trimmed of '#' at both ends, and an id with no section makes the collection
        /// indexer throw KeyNotFoundException. The first call marks the section used, so later
        /// calls for the same id on this instance return an empty block.
        /// </summary>
        public DAISY2ContentBlock GetContent(string hash)
        {
            var id = hash.Trim('#');
            var c = Data[id];
            if (c.IsAlreadyUsed)
            {
                return new DAISY2ContentBlock();
            }
            else
            {
                c.IsAlreadyUsed = true;
                return c.Contents;
            }
        }


        static class Parser
        {
            /// <summary>
            /// Block-level tag names that separate paragraphs. IsContainer matches them ignoring
            /// case.
            /// </summary>
            static readonly List<string> ContainerTagName=GetContainerTagName().ToList();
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

            
            /// <summary>
            /// Adding a second section with the same id throws ArgumentException, so a document
            /// with duplicate ids fails to load.
            /// </summary>
            public static XHTMLContentCollection Parse(IElement body, Uri uri)
            {
                XHTMLContentCollection result = new XHTMLContentCollection();
                foreach (var c in GetTexts(body, uri))
                {
                    result.Add(c);
                }
                return result;
            }

            private static IEnumerable<XHTMLContent> GetTexts(IElement body, Uri uri)
            {
                var idElements = body.Descendents().Where(n => IsTargetElement(n)).OfType<IHtmlElement>().ToList();
                for (int i = 0; i < idElements.Count; ++i)
                {
                    var eFrom = idElements[i];
                    // The last section runs to the end of the body.
                    var eTo = (i + 1 >= idElements.Count) ? null : idElements[i + 1];
                    // Each section takes nodes from its element, inclusive, up to the next id
                    // element, exclusive, so nested ids split their parent. Take a p with id a
                    // holding x, then a span with id b holding y, then z: section a gets the p and
                    // x, and section b gets the span, y and z.
                    var nodes = body.Descendents().SkipWhile(n => n != eFrom).TakeWhile(n => n != eTo).ToArray();
                    yield return GetText(eFrom, nodes, uri);
                }
            }

            private static bool IsTargetElement(INode item)
            {
                // Only HTML elements qualify. An id that is empty or only whitespace does not
                // start a section.
                return item is IHtmlElement && (!string.IsNullOrWhiteSpace((item as IHtmlElement).Id));
            }
        

        private static XHTMLContent GetText(IHtmlElement eFrom, INode[] nodes, Uri uri)
        {
            return new XHTMLContent() { Elenent = eFrom, Id = eFrom.Id, Nodes = nodes,
                Contents = new DAISY2ContentBlock(GetContents(nodes, uri).ToList())
            };
        }




        private static IEnumerable<DAISY2ContentParagraph> GetContents(INode[] nodes, Uri uri)
        {
            // Text and image nodes are grouped by their nearest container ancestor, so each
            // paragraph holds the text and images under one block element. Nodes with no container
            // ancestor share the null group.
            var query = nodes.Where(n => n is IText || n is IHtmlImageElement).ToLookup(SelectNodeParent);
            // Paragraphs come out in the order each container first appears, and within a
            // paragraph nodes keep document order.
            foreach (var group in query )
            {
                var ct = new DAISY2ContentParagraph();
                foreach (var node in group)
                {
                    if (node is IText)
                    {
                        var t = node as IText;
                        // Text is added as a string with tabs removed, so a whitespace-only node
                        // still adds an entry.
                        ct.Add(GetTexts(t));
                    }
                    if(node is IHtmlImageElement)
                    {
                        var img = node as IHtmlImageElement;
                        // An empty or unresolvable source adds no image; resolving relies on the
                        // base URL set in the constructor.
                        if (Uri.TryCreate(img.Source, UriKind.Absolute, out var imgUri)) ct.Add(imgUri);
                        // The alt text follows the image as a separate string entry, so paragraphs
                        // mix strings and Uri objects.
                        if (img.AlternativeText != null) ct.Add(img.AlternativeText);
                    }
                }
                yield return ct;
            }
        }

            /// <summary>
            /// Walks up from the node's parent.
            /// </summary>
            private static INode SelectNodeParent(INode arg)
            {
                // A null node also maps to null.
                var parent = arg?.ParentElement;
                while (true)
                {
                    if (parent == null) return null;
                    if (IsContainer(parent))
                    {
                        return parent;
                    }
                    else
                    {
                        parent = parent.ParentElement;
                    }
                }
            }

            private static bool IsContainer(IElement p)
            { 
                return ContainerTagName.Contains(p.TagName, StringComparer.OrdinalIgnoreCase);
                
            }

            static string GetTexts(IText t)
            {
                return FixText(t.TextContent);
            }
            private static bool IsInRuby(IText it)
            {
                var p = it.ParentElement;
                var sc = StringComparer.InvariantCultureIgnoreCase;
                if (sc.Equals(p.TagName, TagNames.Ruby)) return true;
                if (sc.Equals(p.TagName, TagNames.Rb)) return true;
                if (sc.Equals(p.TagName, TagNames.Rt)) return true;
                if (sc.Equals(p.TagName, TagNames.Rp)) return true;
                return false;
            }

            private static string FixText(string text)
            {
                // Tabs are removed, not turned into spaces, and line endings are passed through
                // NormalizeNewLine with NewLine.System.
                return text.Replace("\t", "").NormalizeNewLine(NewLine.System);
            }

      
    }
        

    }



    /// <summary>
    /// Ordered paragraphs of one section. The empty constructor serves as the result for an already
    /// used section.
    /// </summary>
    internal class DAISY2ContentBlock : System.Collections.ObjectModel.Collection<DAISY2ContentParagraph>
    {
        public DAISY2ContentBlock(IList<DAISY2ContentParagraph> list) : base(list)
        {

        }
        public DAISY2ContentBlock()
        {

        }
    }

    /// <summary>
    /// Holds strings for text and alt text and Uri values for images, in the order GetContents adds
    /// them.
    /// </summary>
    internal class DAISY2ContentParagraph : System.Collections.ObjectModel.Collection<object>
    {
        public DAISY2ContentParagraph(IList<object> list) : base(list)
        {
            
        }
        public DAISY2ContentParagraph()
        {

        }
    }

    /// <summary>
    /// IsAlreadyUsed is the only member changed after parsing. GetContent sets it on first
    /// delivery.
    /// </summary>
    internal class XHTMLContent
    {
        public bool IsAlreadyUsed { get; set; }
        public IHtmlElement Elenent { get; set; }          
        public string Id { get; set; }
        public AngleSharp.Dom.INode[] Nodes { get; set; }
        public DAISY2ContentBlock Contents { get; set; }
    }


    /// <summary>
    /// Ids are never blank here, since IsTargetElement admits only non-blank ids.
    /// </summary>
    internal class XHTMLContentCollection : System.Collections.ObjectModel.KeyedCollection<string, XHTMLContent>
    {
        protected override string GetKeyForItem(XHTMLContent item)
        {
            return item.Id;
        }
    }


}
