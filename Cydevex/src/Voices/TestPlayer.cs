using System.Threading.Tasks;
using NAudio.Wave;

namespace Cydevex.Voices
{
    /// <summary>
    /// 試聴用の再生器です。モノラルの PCM データを NAudio の WaveOut で再生します。
    /// </summary>
    public class TestPlayer
    {
        /// <summary>
        /// The task ends when the data has played to its end.
        /// </summary>
        public async Task Play(byte[] pcm, int sampleRate, int bitsPerSample)
        {
            var ended = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (var stream = new RawSourceWaveStream(pcm, 0, pcm.Length, new WaveFormat(sampleRate, bitsPerSample, 1)))
            using (var output = new WaveOut())
            {
                output.PlaybackStopped += (s, e) => ended.TrySetResult(true);
                output.Init(stream);
                output.Play();
                await ended.Task;
            }
        }
    }
}
