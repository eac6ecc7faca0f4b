using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.Chapter
{
    /// <summary>
    /// A node in a chapter tree. Descendends excludes the node itself, while SelfAndDescendends
    /// includes it first. Both walk in pre-order.
    /// </summary>
    public interface IChapter
    {
        // has paragraphs
        bool HasParagraphs { get; }

        // has table
        bool HasTables { get; }

        // Name
        string Name { get; }

        // level
        int? Level { get; }

        // Paragraphs
        Paragraphs Paragraphs { get; }

        // Table
        Table Table { get; }

        // children

        ChapterCollection Children { get; }

        //descendends
        IEnumerable<IChapter> Descendends();

        // self and descendends
        IEnumerable<IChapter> SelfAndDescendends();
    }
}
