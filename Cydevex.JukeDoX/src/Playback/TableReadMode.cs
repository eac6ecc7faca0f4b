/*
 * Lists the two ways a table can be read: horizontally or vertically.
 */
namespace Cydevex.JukeDoX.Playback
{
    public enum TableReadMode
    {
        Horizontal,
        Vertical,
    }
}
