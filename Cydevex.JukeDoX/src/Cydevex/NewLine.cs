namespace Cydevex
{
    /// <summary>
    /// Line-ending choice. System means whatever the environment uses, rather than a fixed
    /// sequence.
    /// </summary>
    public enum NewLine
    {
        /// <summary>
        /// 環境依存
        /// </summary>
        System,
        /// <summary>
        /// CR
        /// </summary>
        CR,
        /// <summary>
        /// LF
        /// </summary>
        LF,
        /// <summary>
        /// CRLF
        /// </summary>
        CRLF,
    }
}
