using Cydevex.JukeDoX.Documents.Ruby;
using System;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    /// <summary>
    /// Blocks can be fetched all at once, by a single fragment id, or between two fragment ids.
    /// Ruby is read separately.
    /// </summary>
    interface IEPUB2ContentDocument
    {
        // name
        string Name { get; }

        // uri
        Uri Uri { get; }

        // get all content
        IEnumerable<EPUB2ContentBlock> GetContent();

        // get content block
        EPUB2ContentBlock GetContent(string hash);

        // get contnet block from range
        IEnumerable<EPUB2ContentBlock> GetContentsBetween(
            string hashFrom,
            string hashTo);

        // get ruby
        IEnumerable<RubyInfo> GetRuby();
    }
}
