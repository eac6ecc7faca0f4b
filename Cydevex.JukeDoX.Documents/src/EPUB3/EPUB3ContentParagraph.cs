/*
 * An ordered list of arbitrary objects that make up one paragraph; it starts empty or wraps a
 * given list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    class EPUB3ContentParagraph : Collection<Object>
    {
        public EPUB3ContentParagraph(IList<Object> list) : base(list)
        { }

        public EPUB3ContentParagraph() : base() { }
    }
}
