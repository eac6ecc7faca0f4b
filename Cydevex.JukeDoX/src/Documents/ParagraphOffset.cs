/*
 * Marks a text position as a paragraph plus the text from that paragraph's start up to the
 * position; only the text's length, not its content, is used to find the position again.
 */
using System.Windows.Documents;

namespace Cydevex.JukeDoX.Documents
{
    /// <summary>
    /// 段落とオフセット文字列を保持する
    /// </summary>
    public class ParagraphOffset
    {
        public ParagraphOffset(Paragraph p,string offsetText)
        {
            this.Paragraph = p;
            this.OffsetText = offsetText;
        }


        public Paragraph Paragraph
        {
            get;
            private set;
        }

        public string OffsetText
        {
            get;
            private set;
        }
    }
}
