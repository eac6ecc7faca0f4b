/*
 * Adds calls to the inherited Notified event that raise "document loaded" and "load failed"
 * notices, each carrying the file path.
 */
using Cydevex.JukeDoX.WindowManaging;

namespace Cydevex.JukeDoX.Documents
{
    public interface IDocumentNotifier : INotificator
    {
        void RaiseDocumentLoaded(string filePath, string info);
        void RaiseDocumentLoadFailed(string filePath, string error);
    }
}
