/*
 * Supplies playlist defaults, extension, description and dialog filter, plus the folder used for
 * new files.
 */
namespace Cydevex.JukeDoX.Documents
{
    public interface IDocumentConfig
    {
        string DefaultPlayListName { get; }
        string DefaultPlayListPath { get; }
        string PlayListExtension { get; }
        string PlayListDescription { get; }
        string PlayListFilter { get; }
        string NewFileFolder { get; }
    }
}
