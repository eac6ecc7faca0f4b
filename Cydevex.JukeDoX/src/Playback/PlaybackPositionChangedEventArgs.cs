/*
 * Carries the TextToRead at a new playback position to handlers of a position-change event.
 */
using System;

namespace Cydevex.JukeDoX.Playback
{
    public class PlaybackPositionChangedEventArgs : EventArgs
    {
        public PlaybackPositionChangedEventArgs(TextToRead ttr)
        {
            this.TextToRead = ttr;
        }

        public TextToRead TextToRead { get; private set; }
    }
}
