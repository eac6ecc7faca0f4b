/*
 * Reads the entries of a pronunciation dictionary from some source.
 */
using System.Collections.Generic;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書のエントリを読み込みます。
    /// </summary>
    public interface IDictionaryReader
    {
        IEnumerable<VoiceDictionaryEntry> GetEntries();
    }
}
