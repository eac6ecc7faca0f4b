/*
 * Shows dialogs for a document file, a document folder, and loading or saving a playlist, each
 * returning its result as a string.
 */
using Cydevex.JukeDoX.ChapterList;

namespace Cydevex.JukeDoX.Documents
{
    public interface IDocumentDialogService
    {
        string ShowDocumentFile();
        string ShowDocumentFolder();
        string ShowLoadPlaylistDialog();
        string ShowSavePlaylistDialog();
    }
}
