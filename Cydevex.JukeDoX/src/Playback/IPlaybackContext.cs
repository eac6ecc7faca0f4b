/*
 * Holds the playback position on three levels: file, chapter, and position within the text. It
 * exposes the current targets and the text to read at that point. Each level has moves, jumps to
 * either end and a seek, and every move returns a bool.
 */
using System.Collections.Generic;
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Playback
{
    public interface IPlaybackContext
    {
        DocumentFile TargetDocument { get; }
        IList<DocumentFile> TargetDocuments { get; }
        JDXChapter TargetChapter { get; }

        TextToRead GetTextToRead();

        bool Continue();

        /// <summary>
        /// Only the file moves take a loop flag; chapter and position moves have none.
        /// </summary>
        bool MoveNextFile(bool loop);
        bool MoveNextChapter();
        bool MoveNextPosition();
        bool MovePrevFile(bool loop);
        bool MovePrevChapter();
        bool MovePrevPosition();

        bool MoveStartFile();
        bool MoveLastFile();
        bool MoveStartChapter();
        bool MoveLastChapter();
        bool MoveStartPosition();
        bool MoveLastPosition();

        void SeekToFile(DocumentFile file);
        void SeekToChapter(JDXChapter chapter);
    }
}
