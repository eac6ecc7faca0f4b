/*
 * Shows a save-document dialog given the original name and returns the result as a string.
 */
namespace Cydevex.JukeDoX.Documents
{
    public interface ISaveDocumentDialogService
    {
        string ShowSaveDocument(string origName);
    }
}
