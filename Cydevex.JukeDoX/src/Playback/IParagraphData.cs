/*
 * Walks one paragraph's text as TextToRead pieces, with bool-returning moves and a Seek to a
 * ParagraphOffset.
 */
using Cydevex.JukeDoX.Documents;

namespace Cydevex.JukeDoX.Playback
{
    public interface IParagraphData
    {
        TextToRead Current { get; }

        bool MoveEnd();
        bool MoveNext();
        bool MovePrev();
        bool MoveStart();

        void Seek(ParagraphOffset po);
    }
}
