/*
 * Extracts every ruby annotation in the main document part as a RubyInfo pair, in document order.
 * Enumeration is lazy, so the WordprocessingDocument must stay open until the caller has finished
 * iterating. Each new enumeration walks the document again.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Cydevex.JukeDoX.Documents.Ruby;
using System.Threading;

namespace Cydevex.JukeDoX.Documents.Word
{
    /// <summary>
    /// Rubyを抽出するクラス。
    /// </summary>
    internal class DocxRubyReader
    {
        /// <summary>
        /// 文書
        /// </summary>
        private WordprocessingDocument document;

        /// <summary>
        /// 設定
        /// </summary>
        private IDocxReaderSetting setting;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="document">全文書</param>
        /// <param name="setting">設定</param>
        public DocxRubyReader(WordprocessingDocument document, IDocxReaderSetting setting)
        {
            this.document = document;
            this.setting = setting;
        }

        /// <summary>
        /// Rubyを読む処理
        /// </summary>
        /// <param name="token">キャンセルトークン</param>
        public System.Collections.Generic.IEnumerable<RubyInfo> Read(CancellationToken token)
        {
            Document ml = document.MainDocumentPart.Document;
            // Descendants finds ruby elements at any depth, including inside tables, but only in
            // the main part, not in header or footer parts. A word with the same reading is
            // yielded once for each occurrence.
            foreach (DocumentFormat.OpenXml.Wordprocessing.Ruby rb in ml.Descendants<DocumentFormat.OpenXml.Wordprocessing.Ruby>())
            {
                token.ThrowIfCancellationRequested();
                // RubyBase and RubyContent must both be present. InnerText joins all the text
                // beneath each of them.
                yield return new RubyInfo()
                {
                    Word = rb.RubyBase.InnerText,
                    Reading = rb.RubyContent.InnerText
                };
            }
        }

    }
}
