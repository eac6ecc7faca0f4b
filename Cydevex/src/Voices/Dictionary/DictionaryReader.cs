/*
 * Parses a pronunciation dictionary from a TextReader into VoiceDictionaryEntry objects, one per
 * line. A line that contains a comma is parsed in the comma format; any other line goes to the
 * older space-separated format. A line that cannot be parsed becomes null and is filtered out. The
 * reader passed in is disposed together with this object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書の読み込みを行うためのストリーム処理を行うクラスを定義します。
    /// </summary>
    public class DictionaryReader : IDictionaryReader, IDisposable
    {
        protected static readonly char cSeparater = ',';
        protected static readonly char cSeparater_old = ' ';
        readonly TextReader reader;

        public DictionaryReader(TextReader tr)
        {
            reader = tr;
        }

        public IEnumerable<VoiceDictionaryEntry> GetEntries()
        {
            // ReadToEnd runs when GetEntries is called, not when the result is enumerated, so a
            // second call finds the reader at its end and returns nothing. Only
            // Environment.NewLine separates lines, and blank lines are dropped.
            var ss = reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            return ss.Select(s => FromLine(s)).Where(e => e != null);
        }

        private VoiceDictionaryEntry FromLine(string line)
        {
            try
            {
                if (line.Contains(","))
                {
                    return FromLineNew(line);
                }
                else
                {
                    // 旧式の形式
                    return FromLineOld(line);
                }
            }
            catch (Exception)
            {
                return null; // 読み込めない行は無視
            }
        }

        private VoiceDictionaryEntry FromLineNew(string line)
        {
            // Example: "東京,とうきょう,1" gives Word 東京, Reading とうきょう, Kind 1, and Option left at 0. A
            // line with no second column has a null Reading and is rejected, but an empty Reading
            // is accepted.
            var cols = line.Split(cSeparater);
            var e = new VoiceDictionaryEntry();
            if (cols.Count() > 0) e.Word = cols[0];
            if (string.IsNullOrWhiteSpace(e.Word)) return null;
            if (cols.Count() > 1) e.Reading = cols[1];
            if (e.Reading == null) return null;
            if (cols.Count() > 2) e.Kind = GetKind(cols[2]);
            if (cols.Count() > 3) e.Option = GetOption(cols[3]);
            return e;
        }

        private VoiceDictionaryEntry FromLineOld(string line)
        {
            // The old format splits on single spaces, so two spaces in a row produce an empty
            // column.
            var cols = line.Split(cSeparater_old);
            var e = new VoiceDictionaryEntry();
            if (cols.Count() > 0) e.Word = cols[0];
            if (string.IsNullOrWhiteSpace(e.Word)) return null;
            if (cols.Count() > 1) e.Reading = cols[1];
            if (e.Reading == null) return null;
            if (cols.Count() > 2) e.Kind = GetKind(cols[2]);
            if (cols.Count() > 3) e.Option = GetOption(cols[3]);
            return e;
        }


        public int GetKind(string sKind)
        {
            var i = 0;
            // Empty or non-numeric text gives 0.
            if (int.TryParse(sKind, out i)) return i;
            else return 0;
        }

        public int GetOption(string sOpt)
        {
            var i = 0;
            if (int.TryParse(sOpt, out i)) return i;
            else return 0;
        }
        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The reader is disposed only on an explicit Dispose; the finalizer path
                    // leaves managed objects alone.
                    if(reader != null) reader.Dispose();
                }

                disposedValue = true;
            }
        }

        ~DictionaryReader()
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
