/*
 * Read-only text reader options covering Aozora ruby enclosures and handling mode, newline
 * deletion and paragraph split signs.
 */
namespace Cydevex.JukeDoX.Documents.Texts.Text
{
    public enum TextAozoraRubyMode
    {
        /// <summary>
        /// DoNothing is zero, so an unset mode defaults to it.
        /// </summary>
        DoNothing = 0,
        OverWrite,
        Delete
    }

    public interface ITextReaderSetting
    {
        AozoraRubyEnclosure[] TextAozoraRubyStyle { get; }
        TextAozoraRubyMode TextAozoraRubyMode { get; }
        bool TextDeleteNewLine { get; }
        string[] TextParagraphSplitSign { get; }
    }
}
