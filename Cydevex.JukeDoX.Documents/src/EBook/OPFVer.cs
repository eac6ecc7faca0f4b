/*
 * Package-document versions; zero, Unknown, is the enum's default value.
 */
namespace Cydevex.JukeDoX.Documents.EBook
{
    public enum OPFVer
    {
        Unknown = 0,
        OEBPS12 = 1,
        Ver2 = 2,
        Ver3 = 3
    }
}
