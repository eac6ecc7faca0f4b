/*
 * Playback settings add shuffle, repeat mode and read context to the table read mode, with Reset
 * to put them back.
 */
namespace Cydevex.JukeDoX.Playback
{
    public interface IPlaybackSetting : ITableSetting
    {
        bool IsShufflePlay { get; set; }
        RepeatMode RepeatMode { get; set; }
        ReadSettingContext ReadSettingContext { get; set; }

        void Reset();
    }

    /// <summary>
    /// Unloaded is first, so it is the default value 0 of any uninitialised PlaybackState field.
    /// </summary>
    public enum PlaybackState
    {
        Unloaded,
        Playing,
        Pause,
        Stop,
    }

    public enum RepeatMode
    {
        Off,
        On,
    }

    public enum ReadSettingContext
    {
        FromFileStart,
        FromChapterStart,
    }
}
