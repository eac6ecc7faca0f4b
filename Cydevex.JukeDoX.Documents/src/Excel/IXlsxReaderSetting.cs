/*
 * Settings for reading xlsx sheets: minimum column and row counts, and a ruby-replacement flag.
 */
namespace Cydevex.JukeDoX.Documents.Excel
{
    public interface IXlsxReaderSetting
    {
        int MinColumnCount { get; }
        int MinRowCount { get; }
        bool XlsxReplaceRuby { get; }
    }
}
