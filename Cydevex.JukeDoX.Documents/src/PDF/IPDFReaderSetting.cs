/*
 * Read-only PDF reader option that turns outline mode on or off.
 */
namespace Cydevex.JukeDoX.Documents.PDF
{
    public interface IPDFReaderSetting
    {
        bool PdfOutlineMode { get; }
    }
}
