/*
 * Builds an IParagraphData from a flow document Paragraph through Cteate.
 */
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Playback
{
    public interface IParagraphDataFactory
    {
        IParagraphData Cteate(Paragraph p);
    }
}
