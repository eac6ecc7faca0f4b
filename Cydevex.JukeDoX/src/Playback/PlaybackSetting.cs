/*
 * Holds the playback options (shuffle, repeat mode, where reading starts and table reading
 * direction) and tells listeners when one of them actually changes. Each property setter calls
 * SetField, which compares the new value with the stored one, stores it and raises PropertyChanged
 * with the property's name. Reset assigns through the same setters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Playback
{
    /// <summary>
    /// Serializable playback options. The field initializers, the constructor and Reset hold the
    /// same defaults.
    /// </summary>
    [Serializable]
    public class PlaybackSetting : IPlaybackSetting, ITableSetting, INotifyPropertyChanged
    {
        /// <summary>
        /// These initializers and the constructor assign the same values, so a new instance already
        /// holds the defaults that Reset restores.
        /// </summary>
        private bool _IsShufflePlay = false;
        private RepeatMode _RepeatMode = RepeatMode.Off;
        private ReadSettingContext _ReadSettingContext = ReadSettingContext.FromFileStart;
        private TableReadMode _TableReadMode = TableReadMode.Horizontal;

        public PlaybackSetting()
        {
            this._IsShufflePlay = false;
            this._RepeatMode = RepeatMode.Off;
            this._ReadSettingContext = ReadSettingContext.FromFileStart;
            this._TableReadMode = TableReadMode.Horizontal;
        }

        public bool IsShufflePlay {
            get => this._IsShufflePlay;
            set => SetField(ref this._IsShufflePlay, value);
        }
        public RepeatMode RepeatMode {
            get => this._RepeatMode;
            set => SetField(ref this._RepeatMode, value);
        }
        public ReadSettingContext ReadSettingContext {
            get => this._ReadSettingContext;
            set => SetField(ref this._ReadSettingContext, value);
        }
        public TableReadMode TableReadMode {
            get => this._TableReadMode;
            set => SetField(ref this._TableReadMode, value);
        }

        /// <summary>
        /// Assigns the properties rather than the fields, so listeners hear about each option that
        /// changes; an option already at its default raises nothing.
        /// </summary>
        public void Reset()
        {
            this.IsShufflePlay = false;
            this.RepeatMode = RepeatMode.Off;
            this.ReadSettingContext = ReadSettingContext.FromFileStart;
            this.TableReadMode = TableReadMode.Horizontal;
        }

        #region INotifyPropertyChanged 実装

        /// <summary>
        /// The event's backing field is left out of serialization, so listeners are not written out
        /// and a deserialized instance starts with none.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Returns false and raises nothing when the type's default comparer finds the values
        /// equal; for example, setting RepeatMode to Off while it is Off does nothing. The name
        /// defaults to the calling property's name.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }
        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
