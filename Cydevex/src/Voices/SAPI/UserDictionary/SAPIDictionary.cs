/*
 * Holds the user dictionary for one language, loading its entries through a reader and saving them
 * through a writer. Entries are loaded once at construction. Restore replaces the in-memory
 * entries with a fresh load, and Save hands the whole dictionary to the writer. IsDirty compares
 * the in-memory entries against what the reader currently returns. A load failure reports an
 * assertion and falls back to an empty dictionary instead of stopping construction.
 */
namespace Cydevex.Voices.SAPI.UserDictionary
{
    using System.ComponentModel;

    using System.Collections.Generic;

    using System.Linq;
    using Cydevex.Voices.Dictionary;
    using System.Diagnostics;
    using System;

    public class SAPIDictionary : VoiceDictionaryBase, IVoiceDictionary
    {
        /// <summary>
        /// Returned by VoiceEngine to identify the engine this dictionary belongs to.
        /// </summary>
        public static readonly Guid EngineID = new Guid("FABEDF9B-8159-4A9B-8769-0E2CEF602478");

        private readonly DictionaryEntryComparer compare;

        private readonly IDictionaryReader reader;

        private readonly IDictionaryWriter writer;

        private readonly VoiceLanguage language;

        public override IDictionaryEntryValidator Validator { get; } = new SAPIDictinoaryEntryValidator();

        public SAPIDictionary(VoiceLanguage l, IDictionaryReader reader, IDictionaryWriter writer)
            : base(Init(reader))
        {
            this.reader = reader;
            this.writer = writer;
            this.language = l;
            compare = new DictionaryEntryComparer();
        }

        private static IList<VoiceDictionaryEntry> Init(IDictionaryReader reader)
        {
            try
            {
                return reader.GetEntries().ToList();
            }
            catch (Exception e)
            {
                // A failed assert is reported to the trace listeners, and then an empty list is
                // used so the dictionary can still be opened and edited.
                Trace.Assert(false, "辞書の初期化に失敗しました。", e.ToString());
                return new List<VoiceDictionaryEntry>();
            }
        }

        public override Guid VoiceEngine
        {
            get
            {
                return EngineID;
            }
        }

        public override VoiceLanguage Language
        {
            get
            {
                return this.language;
            }
        }

        public override string DisplayName
        {
            get
            {
                return this.language.DisplayName;
            }
        }

        public override void Save()
        {
            writer.Write(this);
        }
        public override void Restore()
        {
            // Clearing first means entries added in memory but not saved are dropped.
            this.Clear();
            foreach (var e in Init(reader))
                Register(e);
        }
        public override bool IsDirty()
        {
            var supply = reader.GetEntries().ToArray();
            // A different count means the dictionary is dirty without comparing entries; for
            // example, 3 entries in the file against 2 in memory.
            if (supply.Length != this.Count)
                return true;
            if (supply.Length == 0 && this.Count == 0)
                return false;
            var current = this.ToArray();
            var comparer = new DictionaryEntryEqualityComparer();
            // The comparison runs in both directions, so an entry that is missing on either side
            // counts as a change. For example, file {A, B} against memory {A, C} has equal counts,
            // but B is found only in the file.
            if (supply.Except(current, comparer).Any())
                return true;
            if (current.Except(supply, comparer).Any())
                return true;
            return false;
        }
        public override string ToString()
        {
            return DisplayName;
        }
    }
}
