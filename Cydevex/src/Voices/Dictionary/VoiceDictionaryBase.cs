/*
 * Base for engine-specific pronunciation dictionaries: an observable collection of entries kept in
 * DictionaryEntryComparer order. Register keeps each Word unique by reusing identical entries or
 * renaming clashing ones. InsertItem, which Add reaches, chooses each item's position by
 * comparison rather than by the requested index. Lookups by word use ordinal comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.Audio;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using Microsoft.VisualBasic;
using System.Runtime.CompilerServices;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 各実装向け発音辞書の最低限の実装です。
    /// </summary>
    public abstract class VoiceDictionaryBase : ObservableCollection<VoiceDictionaryEntry>, IVoiceDictionary
    {
        public VoiceDictionaryBase(IEnumerable<VoiceDictionaryEntry> es)
        {
            // Entries go through Register, so repeated words in es are merged or renamed rather
            // than added twice. The comparer fields are initializers, which C# runs before any
            // constructor body, so they are ready here.
            foreach (var e in es) this.Register(e);
        }

        public VoiceDictionaryBase()
        {
        }

        /// <summary>
        /// WordにReadingを設定します。
        /// また、Wordに相当するVoiceDictionaryEntryがすでに存在する場合、
        /// ( n )（n = 1...)を付加することにより別のWordを作成し、登録します。
        /// </summary>
        public VoiceDictionaryEntry Register(VoiceDictionaryEntry newEntry)
        {
            // 未登録
            if (!this.Contains(newEntry.Word))
            {
                Add(newEntry);
                return Get(newEntry.Word);
            }
            // 登録済みでイコール
            else if(this.Any(e => eq.Equals(newEntry, e)))
            {
                // An existing entry equal in all four fields counts as the same entry, and the
                // stored one is returned instead of adding a copy.
                return Get(newEntry.Word);
            }
            // 登録済みだが別もの
            else
            {
                var origWord = newEntry.Word;
                var i = 1;
                while (true)
                {
                    // newEntry itself is renamed, so the caller's object ends up with the suffixed
                    // word. Example: with "東京" taken by another reading, i = 1 tries "東京" plus a
                    // full-width "(1)". If a different entry holds that word too, i = 2 tries the
                    // full-width "(2)".
                    newEntry.Word = GetModified(origWord, i);
                    // If an identical entry already sits under this suffixed word, that entry is
                    // returned and nothing is added.
                    if (this.Any(e => eq.Equals(newEntry, e))) return Get(newEntry.Word);
                    if (!this.Contains(newEntry.Word))
                    {
                        Add(newEntry);
                        return Get(newEntry.Word);
                    }
                    else i++;
                }
            }
        }

        readonly DictionaryEntryComparer comp = new DictionaryEntryComparer();
        readonly DictionaryEntryEqualityComparer eq = new DictionaryEntryEqualityComparer();

        private static string GetModified(string orig, int i)
        {
            // StrConv with Wide turns the parentheses and digits into full-width characters.
            var suffix = Strings.StrConv(string.Format("({0})", i), VbStrConv.Wide);
            return string.Format("{0}{1}", orig, suffix);
        }

        /// <summary>
        /// Wordから対応する単語の発音を削除します。
        /// 存在しない単語の場合、何もしません。
        /// </summary>
        public void UnRegister(string sWord)
        {
            if (Contains(sWord))
            {
                var e = Get(sWord);
                Remove(e);
            }
        }

        /// <summary>
        /// 指定したVoiceDictionaryエントリのzero-based indexを返します。
        /// </summary>
        public int IndexOf(string word)
        {
            // For an unknown word Get returns null, and the base IndexOf then returns -1 as long
            // as the list holds no null item.
            var ent = Get(word);
            return base.IndexOf(ent);
        }

        public virtual VoiceDictionaryEntry Get(string word)
        {
            // SingleOrDefault returns null when no entry matches, and throws
            // InvalidOperationException if two entries share the word.
            return this.SingleOrDefault(e => StringComparer.Ordinal.Equals(e.Word, word));
        }

        public virtual bool Contains(string word)
        {
            return this.Any(e => StringComparer.Ordinal.Equals(e.Word, word));
        }

        #region　SortedListっぽい実装

        protected override void InsertItem(int index, VoiceDictionaryEntry item)
        {
            // The index argument is ignored; the item goes before the first entry that comp ranks
            // equal to it or after it. Example: with ["東京"], inserting "東京都" compares as -1 and
            // lands at 0.
            if (Count < 1) base.InsertItem(index, item);
            else
            {
                for (var i = 0; i < Count; i++)
                {
                    // 単語が長い順（かつ辞書順）と決めます
                    if (comp.Compare(item.Word, this[i].Word) <= 0)
                    {
                        // 新しい項目がリストの途中に挿入される
                        base.InsertItem(i, item);
                        return;
                    }
                }
                // 新しい項目がリストの最後に挿入される
                base.InsertItem(Count, item);
            }
        }
        /// <summary>
        /// Replacing, moving, removing and clearing go straight to the base collection; only
        /// insertion chooses a sorted position.
        /// </summary>
        protected override void SetItem(int index, VoiceDictionaryEntry item)
        {
            base.SetItem(index, item);
        }
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
        }
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
        }
        protected override void ClearItems()
        {
            base.ClearItems();
        }
        #endregion

        /// <summary>
        /// 各発音辞書実装に対応した音声エンジンGuidを返します。
        /// </summary>
        public abstract Guid VoiceEngine { get; }

        /// <summary>
        /// 各発音辞書実装に対して、表に出す音声合成ソフトウェアの表示名を返します。
        /// </summary>
        public abstract string DisplayName { get; }

        /// <summary>
        /// 音声合成エンジンに向けた正規化用のバリデータを返します。
        /// </summary>
        public abstract IDictionaryEntryValidator Validator { get; }

        /// <summary>
        /// 各発音辞書実装に対応する言語を返します。
        /// </summary>
        public abstract VoiceLanguage Language { get; }

        /// <summary>
        /// 発音辞書を保存します。
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// 発音辞書を復元します。
        /// </summary>
        public abstract void Restore();

        /// <summary>
        /// 発音辞書がDirty（辞書内容が変更）されているかを返します。
        /// </summary>
        public abstract bool IsDirty();

    }
}
