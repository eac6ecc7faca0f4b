/*
 * Reader setting choosing an EPUB 3 ruby mode: DoNothing, Word or Reading.
 */
namespace Cydevex.JukeDoX.Documents.EPUB
{
    public enum EPUB3RubyMode
    {
        DoNothing,
        Word,
        Reading
    }

    public interface IEPUBReaderSetting
    {
        EPUB3RubyMode EPUB3RubyMode { get; }
    }
}
