/*
 * Drives read-aloud playback: a PlaybackContextFactory builds an IPlaybackContext for the chosen
 * scope (file, caret, selection, repeated selection or cells), and each TextToRead the context
 * yields is synthesized by the voice service and played by a VoicePlayer. Play, Pause, Stop and
 * the navigation commands check PlaybackState first; navigation moves the context and then
 * RestoreState brings playback back to the state it had. When a clip ends, Player_AudioEnded asks
 * the context to Continue, so segments chain until the context runs out and playback stops. Each
 * reported position updates the DocumentManager's current file and chapter and raises
 * PlaybackPositionChanged.
 */
using Reactive.Bindings.Extensions;
using Cydevex.Audio;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Voices;
using Cydevex.Voices.Dictionary;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Playback
{
    public class PlaybackService : IPlaybackService, INotifyPropertyChanged, IDisposable
    {
        private readonly DocumentManager doc;
        private readonly IVoiceService voice;
        private readonly VoicePlayer player;
        private readonly IViewerService view;
        private readonly PlaybackContextFactory factory;

        public PlaybackService(IPlaybackSetting setting, DocumentManager docman, IVoiceService voice, IViewerService view)
        {
            this.Setting = setting;
            this.doc = docman;
            this.voice = voice;
            this.view = view;

            // The factory shares the document manager, the voice service's splitter and the
            // settings, and builds every playback context used below.
            this.factory = new PlaybackContextFactory(doc, this.voice.Splitter, setting);

            this.player = new VoicePlayer();
            // The end of each clip drives continuation through Player_AudioEnded.
            this.player.AudioEnded += this.Player_AudioEnded;

            // Removing the file being played tears down playback; see OnFileRemoved.
            doc.FileList.ObserveRemoveChanged().Subscribe(r => OnFileRemoved(r)).AddTo(this.trash);
            // With true, ObserveProperty pushes the current value first, so CanStartPlayback is
            // already set during construction.
            doc.ObserveProperty(dm => dm.CurrentDocument, true).Subscribe(d =>
            {
                this.CanStartPlayback = d != null;
            }).AddTo(this.trash);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this exists when the
        /// subscriptions above are added to it.
        /// </summary>
        private readonly CompositeDisposable trash = new CompositeDisposable();

        private void OnFileRemoved(DocumentFile removed)
        {
            if (this.PlaybackContext == null)
            {
                return;
            }
            if (removed == null)
            {
                return;
            }

            // Reference comparison: only removing the very file the context targets stops
            // playback.
            if (PlaybackContext.TargetDocument == removed)
            {
                this.StopPlay();
                this.PlaybackContext = null;
                // Unloaded is set after StopPlay's Stop, so navigation, Pause and Stop become
                // no-ops until a new Play builds a context.
                this.PlaybackState = PlaybackState.Unloaded;
            }
        }

        public IPlaybackSetting Setting { get; private set; }

        public IPlaybackContext PlaybackContext { get; set; }
        private PlaybackState _PlaybackState;
        public PlaybackState PlaybackState
        {
            get => _PlaybackState;
            private set => SetField(ref _PlaybackState, value);
        }
        private bool _CanStartPlayback;
        public bool CanStartPlayback
        {
            get => _CanStartPlayback;
            set => SetField(ref _CanStartPlayback, value);
        }

        /// <summary>
        /// From Unloaded with no current document nothing happens; from Unloaded with a document,
        /// or from Stop, it builds a fresh whole-file context for the current file; Playing is a
        /// no-op, and Pause resumes without rebuilding.
        /// </summary>
        public void Play()
        {
            if (PlaybackState == PlaybackState.Unloaded)
            {
                if (doc.CurrentDocument == null)
                {
                    return;
                }
            }
            else if (PlaybackState == PlaybackState.Playing)
            {
                return;
            }
            else if (this.PlaybackState == PlaybackState.Pause)
            {
                this.UnpausePlay();
                return;
            }

            this.PlayFile(doc.CurrentFile);
        }

        public void PlayFile(DocumentFile file)
        {
            // Each Play variant follows the same order: stop current audio (which also reports a
            // null position), call SyncDoc on the viewer, build a new context, then start.
            this.StopPlay();

            this.view.SyncDoc();
            this.PlaybackContext = factory.CreateFromFile(file);
            StartPlay();
        }

        public void PlayFromCaret()
        {
            this.StopPlay();

            this.view.SyncDoc();
            var file = this.doc.CurrentFile;
            var caret = this.view.GetCaret();
            this.PlaybackContext = factory.CreateFromCaret(file, caret);
            StartPlay();
        }

        public void PlaySelection()
        {
            this.StopPlay();

            this.view.SyncDoc();
            var dr = view.GetTextSelection();

            this.PlaybackContext = factory.CreateSelection(dr);
            StartPlay();
        }

        public void PlaySelectionRepeat()
        {
            this.StopPlay();

            this.view.SyncDoc();
            var dr = view.GetTextSelection();

            this.PlaybackContext = factory.CreateSelectionRepeat(dr);
            StartPlay();
        }

        public void PlayCell()
        {
            this.StopPlay();

            this.view.SyncDoc();
            this.PlaybackContext = this.factory.CreateCells();

            this.StartPlay();
        }

        /// <summary>
        /// Only Playing is paused; Stop and Pause are left as they are.
        /// </summary>
        public void Pause()
        {
            if (this.PlaybackState == PlaybackState.Unloaded) return;

            if (this.PlaybackState == PlaybackState.Playing)
            {
                PausePlay();
            }
        }

        /// <summary>
        /// From Playing, Pause or Stop this ends in Stop and reports a null position.
        /// </summary>
        public void Stop()
        {
            if (this.PlaybackState == PlaybackState.Unloaded) return;
            this.StopPlay();
        }

        public void NextFile()
        {
            if (this.PlaybackState == PlaybackState.Unloaded)
            {
                return;
            }

            // On reaching a new file, playback moves to its first chapter and first position
            // before the prior state is restored; with no next file it stops.
            if (this.PlaybackContext.MoveNextFile(true))
            {
                this.PlaybackContext.MoveStartChapter();
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        /// <summary>
        /// Falls back in order: the next chapter of this file, then the first chapter of the next
        /// file, then stop.
        /// </summary>
        public void NextChapter()
        {
            if (this.PlaybackState == PlaybackState.Unloaded)
            {
                return;
            }

            if (this.PlaybackContext.MoveNextChapter())
            {
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            if (this.PlaybackContext.MoveNextFile(true))
            {
                this.PlaybackContext.MoveStartChapter();
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        /// <summary>
        /// The same cascade one level finer: the next position, then the start of the next chapter,
        /// then the start of the next file, then stop.
        /// </summary>
        public void NextPosition()
        {
            if (this.PlaybackState == PlaybackState.Unloaded)
            {
                return;
            }

            if (this.PlaybackContext.MoveNextPosition())
            {
                this.RestoreState();
                return;
            }

            if (this.PlaybackContext.MoveNextChapter())
            {
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            if (this.PlaybackContext.MoveNextFile(true))
            {
                this.PlaybackContext.MoveStartChapter();
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        /// <summary>
        /// Stepping back across a boundary lands on the last position of the previous chapter, or
        /// on the last chapter and position of the previous file, so reading resumes just before
        /// where it was.
        /// </summary>
        public void PrevPosition()
        {
            if (this.PlaybackState == PlaybackState.Unloaded)
            {
                return;
            }

            if (this.PlaybackContext.MovePrevPosition())
            {
                this.RestoreState();
                return;
            }

            if (this.PlaybackContext.MovePrevChapter())
            {
                this.PlaybackContext.MoveLastPosition();
                this.RestoreState();
                return;
            }

            if (this.PlaybackContext.MovePrevFile(true))
            {
                this.PlaybackContext.MoveLastChapter();
                this.PlaybackContext.MoveLastPosition();
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        /// <summary>
        /// Unlike PrevPosition, crossing into the previous file lands on its first chapter, not its
        /// last.
        /// </summary>
        public void PrevChapter()
        {
            if (this.PlaybackState == PlaybackState.Unloaded)
            {
                return;
            }

            if (this.PlaybackContext.MovePrevChapter())
            {
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            if (this.PlaybackContext.MovePrevFile(true))
            {
                this.PlaybackContext.MoveStartChapter();
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        public void PrevFile()
        {
            if (this.PlaybackState == PlaybackState.Unloaded)
            {
                return;
            }

            if (this.PlaybackContext.MovePrevFile(true))
            {
                this.PlaybackContext.MoveStartChapter();
                this.PlaybackContext.MoveStartPosition();
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        /// <summary>
        /// Continue advances the context past the finished clip; true restores the current state,
        /// so while Playing the next segment starts, and false stops.
        /// </summary>
        private void Player_AudioEnded(object sender, EventArgs e)
        {
            if (this.PlaybackContext.Continue())
            {
                this.RestoreState();
                return;
            }

            this.StopPlay();
        }

        /// <summary>
        /// Re-enters the state held before a move: Playing starts the new segment; Pause starts it
        /// and pauses at once, so the position is reported but the audio waits; Stop or any other
        /// state, Unloaded included, stops.
        /// </summary>
        private void RestoreState()
        {
            switch (this.PlaybackState)
            {
                case PlaybackState.Playing:
                    this.StartPlay();
                    return;

                case PlaybackState.Pause:
                    this.StartPlay();
                    this.PausePlay();
                    return;

                case PlaybackState.Stop:
                    this.StopPlay();
                    return;

                default:
                    this.StopPlay();
                    return;
            }
        }

        private void StartPlay()
        {
            // A null segment and a blank one both play a four-byte buffer instead of synthesized
            // audio.
            var ttr = this.PlaybackContext.GetTextToRead();

            // 再生しなかった場合
            if (ttr == null)
            {
                player.Stop();
                // With a null segment the manager's current file and chapter are left alone; only
                // the event fires, with null.
                OnPlaybackPositionChanged(ttr);

                // Setting Playing makes the resulting AudioEnded go through Continue and
                // RestoreState to the next segment rather than stopping.
                this.player.Play(new byte[4]);

                // 再生っぽくすることで次の項目にスキップする。
                // 比較的速くスキップする
                this.PlaybackState = PlaybackState.Playing;

                return;
            }

            //NULL.pngの場合など
            if (string.IsNullOrWhiteSpace(ttr.Text))
            {
                player.Stop();
                // Unlike the null case, a blank segment still updates the current file and
                // chapter.
                OnPlaybackPositionChanged(ttr);

                this.player.Play(new byte[4]);

                // 再生っぽくすることで次の項目にスキップする。
                // 比較的速くスキップする
                this.PlaybackState = PlaybackState.Playing;

                return;
            }

            if (ttr != null)
            {
                player.Stop();
                OnPlaybackPositionChanged(ttr);

                // Synth returns the audio directly, so synthesis finishes before playback starts.
                var synthed = this.voice.Synth(ttr.Text);
                this.player.Play(synthed.WaveBuffer);
                this.PlaybackState = PlaybackState.Playing;
            }
        }

        private void PausePlay()
        {
            this.player.Pause();
            this.PlaybackState = PlaybackState.Pause;
        }

        private void UnpausePlay()
        {
            this.player.Unpause();
            this.PlaybackState = PlaybackState.Playing;
        }

        /// <summary>
        /// Every stop reports a null position, so listeners of PlaybackPositionChanged see that
        /// playback has ended.
        /// </summary>
        private void StopPlay()
        {
            this.player.Stop();
            this.PlaybackState = PlaybackState.Stop;

            OnPlaybackPositionChanged(null);
        }

        public event EventHandler<PlaybackPositionChangedEventArgs> PlaybackPositionChanged;

        protected virtual void OnPlaybackPositionChanged(TextToRead ttr)
        {
            if (ttr != null)
            {
                // Moves the manager's current file set and chapter to where the context now is
                // before listeners are told.
                doc.SetCurrentFiles(PlaybackContext.TargetDocument, PlaybackContext.TargetDocuments);
                doc.SetCurrentChapter(PlaybackContext.TargetChapter);
            }
            PlaybackPositionChanged?.Invoke(this, new PlaybackPositionChangedEventArgs(ttr));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when the value changes; PlaybackState and CanStartPlayback
        /// rely on this.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #region IDisposable Support

        private bool disposedValue = false;
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only an explicit Dispose releases the subscriptions and the player; the
                // finalizer path touches neither.
                if (disposing)
                {
                    trash.Dispose();
                    player.Dispose();
                }


                disposedValue = true;
            }
        }

        ~PlaybackService()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
