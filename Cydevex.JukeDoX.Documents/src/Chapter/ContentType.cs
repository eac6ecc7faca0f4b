/*
 * Kinds of payload a Content holds, fixed by its constructor.
 */
namespace Cydevex.JukeDoX.Documents.Chapter
{
    public enum ContentType
    {
        Text,
        Image,
        Audio,
        Video
    }
}
