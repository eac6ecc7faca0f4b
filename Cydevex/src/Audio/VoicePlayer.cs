using System;
using System.Threading;
using NAudio.Wave;

namespace Cydevex.Audio
{
    /// <summary>
    /// 22.05kHz、16ビット、モノラルの PCM データを NAudio の WaveOut で再生します。
    /// AudioEnded is raised, on the synchronization context that created the player, only when a
    /// buffer plays to its end by itself: never after Stop, nor for a buffer that Play replaces.
    /// </summary>
    public class VoicePlayer : IDisposable
    {
        private static readonly WaveFormat wf = new WaveFormat(22050, 16, 1);

        private readonly SynchronizationContext context = SynchronizationContext.Current;

        private WaveOut output;

        public event EventHandler AudioEnded;

        public void Play(byte[] pcm)
        {
            this.Stop();
            var o = new WaveOut();
            o.PlaybackStopped += (s, e) =>
            {
                // Stop and a later Play clear or replace output first, so only a buffer that ran
                // out by itself gets here. The device is disposed outside its own callback.
                if (this.output != o) return;
                this.output = null;
                (this.context ?? new SynchronizationContext()).Post(_ =>
                {
                    o.Dispose();
                    this.OnAudioEnded();
                }, null);
            };
            o.Init(new RawSourceWaveStream(pcm, 0, pcm.Length, wf));
            this.output = o;
            o.Play();
        }

        public void Stop()
        {
            var o = this.output;
            this.output = null;
            if (o == null) return;
            o.Stop();
            o.Dispose();
        }

        public void Pause()
        {
            this.output?.Pause();
        }

        public void Unpause()
        {
            this.output?.Play();
        }

        protected virtual void OnAudioEnded()
        {
            this.AudioEnded?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            this.Stop();
        }
    }
}
