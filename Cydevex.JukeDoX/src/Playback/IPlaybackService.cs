/*
 * Drives playback. It plays from several starting points (the caret, a file, the selection, or a
 * table cell, with or without repeat), pauses, stops, and steps by file, chapter or position.
 * State is reported through PlaybackState, property change events and PlaybackPositionChanged.
 */
using System;
using System.ComponentModel;

namespace Cydevex.JukeDoX.Playback
{
    public interface IPlaybackService : INotifyPropertyChanged
    {
        event EventHandler<PlaybackPositionChangedEventArgs> PlaybackPositionChanged;

        IPlaybackSetting Setting { get; }
        PlaybackState PlaybackState { get; }

        bool CanStartPlayback { get; }

        void Play();
        void PlayFromCaret();
        void PlayFile(FileList.DocumentFile file);
        void PlaySelection();
        void PlaySelectionRepeat();
        void PlayCell();

        void Pause();
        void Stop();
        void PrevFile();
        void PrevChapter();
        void PrevPosition();
        void NextPosition();
        void NextChapter();
        void NextFile();
    }
}
