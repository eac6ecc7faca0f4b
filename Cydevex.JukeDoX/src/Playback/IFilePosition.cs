/*
 * Tracks the current DocumentFile in a sequence. Moves to next, previous, start and end each
 * return a bool, Seek jumps to a file, and FilePositionChanged reports changes.
 */
using System;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    interface IFilePosition
    {
        event EventHandler<PositionChangedEventArgs> FilePositionChanged;

        DocumentFile Current { get; }

        bool MoveNext();
        bool MovePrev();
        bool MoveToStart();
        bool MoveToEnd();

        void Seek(DocumentFile file);
    }
}
