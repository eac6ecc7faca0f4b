/*
 * Tracks the current TextToRead within a chapter. It moves a step or to either end, seeks to a
 * ParagraphOffset, and raises InChapterPositionChanged.
 */
using System;
using Cydevex.JukeDoX.Documents;

namespace Cydevex.JukeDoX.Playback
{
    interface IInChapterPosition
    {
        event EventHandler<PositionChangedEventArgs> InChapterPositionChanged;

        TextToRead Current { get; }

        bool MoveNext();
        bool MovePrev();
        bool MoveToStart();
        bool MoveToEnd();

        void Seek(ParagraphOffset po);
    }
}
