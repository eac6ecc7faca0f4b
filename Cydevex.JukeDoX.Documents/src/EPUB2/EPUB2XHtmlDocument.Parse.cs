/*
 * Builds an XHTMLContentCollection for an EPUB2 body by adding every item GetTexts yields, in the
 * order it yields them.
 */
using AngleSharp.Dom;
using Cydevex.JukeDoX.Documents.EPUB;
using System;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    partial class EPUB2XHtmlDocument
    {
        static partial class Parser
        {
            /// <summary>
            /// body を id ごとの節に分けて集める。EPUB3XHtmlDocument の Parser.Parse と同じ。
            /// </summary>
            public static XHTMLContentCollection Parse(IElement body, Uri uri, IEPUBReaderSetting setting)
            {
                var result = new XHTMLContentCollection();

                // The body, uri and setting go to GetTexts unchanged, so splitting and content
                // rules live there and not in this method.
                foreach (var c in GetTexts(body, uri, setting))
                {
                    result.Add(c);
                }

                return result;
            }
        }
    }
}
