/*
 * Describes DAISY 3 SMIL nodes: each knows its SMIL file, and time containers expose their XML
 * element, ID, children, nested containers and media.
 */
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    interface IDAISY3SmilElement
    {
        System.Uri SmilUri { get; }
    }

    interface IDAISY3SmilTimeContainer : IDAISY3SmilElement
    {
        XElement Element { get; }

        string ID { get; }

        IDAISY3SmilElement[] Children { get; }

        IDAISY3SmilTimeContainer[] SubTimeContainers { get; }

        IDAISY3SmilMedia[] MediaElements { get; }
    }
}
