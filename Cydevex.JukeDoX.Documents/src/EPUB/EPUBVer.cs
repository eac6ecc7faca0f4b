/*
 * EPUB versions valued by major number; zero, Unknown, is the default.
 */
namespace Cydevex.JukeDoX.Documents.EPUB
{
    enum EPUBVer
    {
        Unknown = 0,
        Ver2 = 2,
        Ver3 = 3
    }
}
