/*
 * Parses a DTBook XML string and splits its book element into segments, one per element that
 * carries an unqualified id attribute, stored in a collection keyed by id. GetText returns a
 * segment's text block by URI fragment only once. Later requests for the same id return an empty
 * block, so the same text is not emitted twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3DTBookDocument
    {
        public DAISY3DTBookDocument(string src, Uri uri)
        {
            Uri = uri;
            doc = XDocument.Parse(src);
            Data = Parser.Parse(doc);
        }

        private readonly XDocument doc;

        public Uri Uri { get; }

        private DTBookTextCollection Data { get; }

        internal DAISY3ContentBlock GetText(string hash)
        {
            // Trims every leading and trailing '#', so "#p1" and "p1" both give "p1". An unknown
            // id throws KeyNotFoundException.
            var id = hash.Trim(new char[] { '#' });
            var text = Data[id];
            if (text.IsAlreadyUsed == false)
            {
                text.IsAlreadyUsed = true;
                return text.Texts;
            }
            return new DAISY3ContentBlock();
        }

        private static readonly XName idName = XNamespace.None.GetName("id");

        private static class Parser
        {
            public static DTBookTextCollection Parse(XDocument doc)
            {
                var book = GetBookElement(doc);
                var texts = new DTBookTextCollection();
                foreach (var text in GetTexts(book))
                {
                    // A duplicate id makes Add throw ArgumentException.
                    texts.Add(text);
                }
                return texts;
            }

            private static XElement GetBookElement(XDocument doc)
            {
                var bookElementName = doc.Root.Name.Namespace.GetName(bookName);
                return doc.Root.Element(bookElementName);
            }

            private static readonly string bookName = "book";

            private static IEnumerable<DTBookText> GetTexts(XElement book)
            {
                // Id-bearing elements in document order, nested ones included.
                var idElements = book.DescendantNodes()
                    .Where(n => IsTargetElement(n))
                    .OfType<XElement>()
                    .ToList();
                for (var i = 0; i < idElements.Count; i++)
                {
                    var eFrom = idElements[i];
                    var j = i + 1;
                    var eTo = j >= idElements.Count ? null : idElements[j];
                    // A segment runs from the element itself up to, but not including, the next id
                    // element. For <p id="a">Hi <span id="b">x</span></p>, segment a is p and "Hi
                    // ", and segment b is span and "x". The last segment runs to the end of the
                    // book.
                    var nodes = book.DescendantNodes()
                        .SkipWhile(n => n != eFrom)
                        .TakeWhile(n => n != eTo)
                        .ToArray();

                    yield return GetText(eFrom, nodes);
                }
            }

            private static DTBookText GetText(XElement eFrom, XNode[] nodes)
            {
                // Takes every text node, CDATA included, trimmed; whitespace-only nodes remain as
                // empty strings. The block always holds exactly one paragraph.
                var values = nodes
                    .OfType<XText>()
                    .Select(t => t.Value.Trim())
                    .ToList<object>();
                return new DTBookText
                {
                    Elenent = eFrom,
                    Id = GetId(eFrom),
                    Nodes = nodes,
                    Texts = new DAISY3ContentBlock()
                    {
                        new DAISY3ContentParagraph(values),
                    }
                };
            }

            private static bool IsTargetElement(XNode item)
            {
                return item is XElement
                    && ((item as XElement).Attribute(idName) != null);
            }

            private static string GetId(XElement item)
            {
                return item.Attribute(idName).Value;
            }
        }
    }
}
