/*
 * Given a text, a start index and a length, returns a minimum and a maximum index as ints.
 */
namespace Cydevex.JukeDoX.Voices
{
    interface ITextSplitterImpl
    {
        int GetMinIndex(string text, int startIndex, int len);
        int GetMaxIndex(string text, int startIndex, int len);
    }
}
