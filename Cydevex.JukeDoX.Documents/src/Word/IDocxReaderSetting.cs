/*
 * Read-only Word reader options for tables, ruby replacement and heading depth.
 */
namespace Cydevex.JukeDoX.Documents.Word
{
    public interface IDocxReaderSetting
    {
        bool DocxTableAsTable { get; }
        bool DocxReplaceRuby { get; }
        int DocxHeaddingDepth { get; }
    }
}
