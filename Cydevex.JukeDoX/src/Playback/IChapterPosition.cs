/*
 * Tracks the current chapter of a DocumentFile. Moves to next, previous, start or end each return
 * a bool, Seek jumps to a given chapter, and ChapterPositionChanged reports changes.
 */
using System;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    interface IChapterPosition
    {
        event EventHandler<PositionChangedEventArgs> ChapterPositionChanged;

        JDXChapter Current { get; }
        DocumentFile File { get; }

        bool MoveNext();
        bool MovePrev();
        bool MoveToStart();
        bool MoveToEnd();

        void Seek(JDXChapter chapter);
    }
}
