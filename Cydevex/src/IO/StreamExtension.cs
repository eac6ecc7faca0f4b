/*
 * Helpers for text: one reads the rest of a stream into a string and detects its encoding, the
 * other wraps a string in a TextReader.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace Cydevex.IO
{
    /// <summary>
    /// ストリームと文字列をテキストとして扱うための拡張メソッドを定義します。
    /// </summary>
    public static class StreamExtension
    {
        /// <summary>
        /// ストリームの残りをテキストとして読みます。エンコーディングは BOM、なければ UTF-8 として
        /// 正しいかどうかで判定し、どちらでもなければ Shift_JIS とします。BOM は結果に含みません。
        /// </summary>
        public static string ReadAsText(this Stream stream)
        {
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                // Copies the stream into memory first, because the encoding can only be detected
                // from the bytes themselves.
                stream.CopyTo(ms);
                bytes = ms.ToArray();
            }
            var boms = new[] { Encoding.UTF8, Encoding.BigEndianUnicode, Encoding.Unicode };
            foreach (var e in boms)
            {
                var bom = e.GetPreamble();
                if (bytes.Length >= bom.Length && bytes.Take(bom.Length).SequenceEqual(bom))
                {
                    // The BOM bytes are skipped, so the string starts at the text itself.
                    return e.GetString(bytes, bom.Length, bytes.Length - bom.Length);
                }
            }
            try
            {
                // This decoder throws on invalid bytes instead of replacing them, and that
                // exception is what selects the Shift_JIS fallback. Empty input matches no BOM and
                // comes back as an empty string.
                return new UTF8Encoding(false, true).GetString(bytes);
            }
            catch (DecoderFallbackException)
            {
                return Encoding.GetEncoding("shift_jis").GetString(bytes);
            }
        }

        /// <summary>
        /// 文字列を読む TextReader を返します。
        /// </summary>
        public static TextReader ToTextReader(this string text)
        {
            return new StringReader(text);
        }
    }
}
