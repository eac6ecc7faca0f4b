/*
 * Newline conventions: the system default, CR, LF or CRLF.
 */
namespace Cydevex
{
    internal enum NewLine
    {
        System,
        CR,
        LF,
        CRLF
    }
}
