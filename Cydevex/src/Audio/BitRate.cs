/*
 * Names the encoding bit rates that can be chosen; GetValue supplies each one's number.
 */
namespace Cydevex.Audio
{
    /// <summary>
    /// エンコードのビットレートです（値は BitRateExtension.GetValue）。
    /// </summary>
    public enum BitRate
    {
        BR64,
        BR96,
        BR128,
        BR160,
        BR192,
        BR256,
        BR320
    }
}
