using Cydevex.Voices.Dictionary;

namespace Cydevex.JukeDoX.Voices.Mute
{
    /// <summary>
    /// ミュート辞書をファイルに保存します。
    /// The DictionaryWriter is opened only when saving, because it truncates its file when it is
    /// created and the reader reads the same file.
    /// </summary>
    public class MuteDictionaryWriter : IDictionaryWriter
    {
        private readonly string path;

        public MuteDictionaryWriter(string path)
        {
            this.path = path;
        }

        public void Write(IVoiceDictionary d)
        {
            using (var w = new DictionaryWriter(path))
            {
                w.Write(d);
            }
        }
    }
}
