/*
 * Maps chapter contents and table cells to paragraphs of one flow document Section, and offers a
 * Save step.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Documents
{
    public interface IChapterSync
    {
        Section Section { get; }
        IEnumerable<Paragraph> Paragraphs { get; }

        Paragraph Get(Chapter.Contents c);
        Paragraph Get(JDXTableCell c);

        void Save();
    }
}
