/*
 * A block holds paragraphs and a paragraph holds loose items, which the EPUB2 parser fills with
 * strings and image URIs; each list constructor wraps the list it is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
    class EPUB2ContentBlock : Collection<EPUB2ContentParagraph>
    {
        public EPUB2ContentBlock(IList<EPUB2ContentParagraph> list)
            : base(list)
        {

        }

        public EPUB2ContentBlock()
        {

        }

    }


    class EPUB2ContentParagraph : Collection<object>
    {
        public EPUB2ContentParagraph(IList<object> list)
            : base(list)
        {

        }

        public EPUB2ContentParagraph()
        {

        }
    }
}
