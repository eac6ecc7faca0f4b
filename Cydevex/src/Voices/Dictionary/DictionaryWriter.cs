/*
 * Writes a pronunciation dictionary to a file as Word,Reading,Kind,Option lines, the comma format
 * that DictionaryReader parses. The constructor creates or overwrites the file in UTF-8, and the
 * StreamWriter stays open until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace Cydevex.Voices.Dictionary
{
    /// <summary>
    /// 発音辞書の書き込みを行うためのストリーム処理を行うクラスを定義します。
    /// </summary>
    public class DictionaryWriter : IDictionaryWriter, IDisposable
    {
        protected static readonly char cSeparater = ',';
        protected static readonly char cSeparater_old = ' ';
        readonly TextWriter writer;

        public DictionaryWriter(string path)
        {
            writer = new StreamWriter(path, false, Encoding.UTF8);
        }

        public void Write(IVoiceDictionary d)
        {
            // An empty dictionary writes nothing. Otherwise the writer puts one line per entry, in
            // the dictionary's order, and then a blank line, which the reader drops.
            if (!d.Any()) return;
            foreach (var e in d)
            {
                var l = CreateString(e);
                writer.WriteLine(l);
            }
            writer.WriteLine();
        }

        public string CreateString(VoiceDictionaryEntry e)
        {
            var sb = new StringBuilder();
            sb.Append(e.Word);
            sb.Append(cSeparater);
            sb.Append(e.Reading);
            sb.Append(cSeparater);
            // Kind and Option are written as decimal integers, so reading the line back restores
            // them through int.TryParse.
            sb.Append(e.Kind);
            sb.Append(cSeparater);
            sb.Append(e.Option);
            return sb.ToString();
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Disposing the StreamWriter flushes the buffered lines to the file.
                    if(writer != null) writer.Dispose();
                }

                disposedValue = true;
            }
        }

        ~DictionaryWriter()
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
