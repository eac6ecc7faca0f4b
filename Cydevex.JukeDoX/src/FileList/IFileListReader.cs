/*
 * Reads the playlist file at the given path into PlaylistData.
 */
namespace Cydevex.JukeDoX.FileList
{
    public interface IFileListReader
    {
        PlaylistData GetItems(string playlistFile);
    }
}
