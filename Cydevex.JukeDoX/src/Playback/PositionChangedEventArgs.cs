using System;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Raised by the file, chapter and in-chapter cursors when their position really changes.
    /// IsReverse is true for moves backward and to the end.
    /// </summary>
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(bool isReverse)
        {
            this.IsReverse = isReverse;
        }

        public bool IsReverse { get; }
    }
}
