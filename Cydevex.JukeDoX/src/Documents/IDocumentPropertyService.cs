/*
 * Opens the document property dialog, either with no argument or for a given DocumentFile.
 */
using Cydevex.JukeDoX.FileList;

namespace Cydevex.JukeDoX.Documents
{
    public interface IDocumentPropertyService
    {
        void ShowPropertyDialog();
        void ShowPropertyDialog(DocumentFile file);

    }
}
