/*
 * Treats two dictionary entries as equal when Word, Reading, Kind and Option all match, and builds
 * the hash from the same four fields so that equal entries hash alike.
 */
using System.Collections.Generic;
using Cydevex.Voices.Dictionary;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// VoiceDictionaryEntryの等値比較機を定義します。
    /// </summary>
    public class DictionaryEntryEqualityComparer : EqualityComparer<VoiceDictionaryEntry>
    {
        /// <summary>
        /// VoiceDictionaryEntryがxとyで等しいかどうかを検査します。
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public override bool Equals(VoiceDictionaryEntry x, VoiceDictionaryEntry y)
        {
            // The null-conditional reads make this null-safe. Two nulls are equal, but null
            // against an entry is unequal, because the null's Kind comes out as null and is
            // compared with an int.
            var eWord = x?.Word == y?.Word;
            var eReading = x?.Reading == y?.Reading;
            var eKind = x?.Kind == y?.Kind;
            var eOption = x?.Option == y?.Option;
            return eWord && eReading && eKind && eOption;
        }
        /// <summary>
        /// VoiceDictionaryEntryのハッシュコードを返します。
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override int GetHashCode(VoiceDictionaryEntry obj)
        {
            // Joins the four fields with commas, so equal entries build the same string. A null
            // entry hashes ",,,".
            var tgt = string.Format("{0},{1},{2},{3}", obj?.Word, obj?.Reading, obj?.Kind, obj?.Option);
            return tgt.GetHashCode();
        }
    }
}
