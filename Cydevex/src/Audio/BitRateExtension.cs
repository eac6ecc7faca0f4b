/*
 * Maps each BitRate member to a display label and to a number in bits per second. Both switches
 * list the same seven members, from 64 to 320 kbps.
 */
using System;

namespace Cydevex.Audio
{
    /// <summary>
    /// ビットレートを表す列挙型の拡張メソッドを提供します。
    /// </summary>
    public static class BitRateExtension
    {
        /// <summary>
        /// ビットレートの表示名を取得します。
        /// </summary>
        public static string GetDisplayValue(this BitRate br)
        {
            switch (br)
            {
                case BitRate.BR64:
                    return "64kbps";

                case BitRate.BR96:
                    return "96kbps";

                case BitRate.BR128:
                    return "128kbps";

                case BitRate.BR160:
                    return "160kbps";

                case BitRate.BR192:
                    return "192kbps";

                case BitRate.BR256:
                    return "256kbps";

                case BitRate.BR320:
                    return "320kbps";

                // Any value outside the seven members, such as a cast integer, has no label and
                // raises ArgumentException.
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// ビットレートの数値を取得します。
        /// </summary>
        /// <returns></returns>
        public static int GetValue(this BitRate br)
        {
            switch (br)
            {
                // The numbers are in bits per second, which is the kbps label times 1000, so BR64
                // gives 64000.
                case BitRate.BR64:
                    return 64000;

                case BitRate.BR96:
                    return 96000;

                case BitRate.BR128:
                    return 128000;

                case BitRate.BR160:
                    return 160000;

                case BitRate.BR192:
                    return 192000;

                case BitRate.BR256:
                    return 256000;

                case BitRate.BR320:
                    return 320000;

                // Unlike GetDisplayValue, an unknown value does not throw here; it falls back to
                // 128000, the same number BR128 gives.
                default:
                    return 128000;
            }
        }
    }
}
