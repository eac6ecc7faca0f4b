/*
 * A list of content paragraphs forming one section's block; the list constructor wraps the given
 * list instead of copying it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    internal class EPUB3ContentBlock : Collection<EPUB3ContentParagraph>
    {
        public EPUB3ContentBlock(IList<EPUB3ContentParagraph> list)
            : base(list)
        {
        }

        public EPUB3ContentBlock()
        {
        }
    }
}
