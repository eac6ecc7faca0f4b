/*
 * Supplies the delimiter strings used for CSV reading, as a read-only array.
 */
namespace Cydevex.JukeDoX.Documents.Texts.CSV
{
    public interface ICSVReaderSetting
    {
        string[] CSVDelimiters { get; }
    }
}
