/*
 * Exposes the table read mode as a setting that raises property change events.
 */
using System.ComponentModel;

namespace Cydevex.JukeDoX.Playback
{
    public interface ITableSetting : INotifyPropertyChanged
    {
        TableReadMode TableReadMode { get; set; }
    }
}
