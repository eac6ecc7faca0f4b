/*
 * Maps each JDXColor value to three presentation forms: a Japanese display name, a WPF Color and a
 * WPF Brush. The three switches cover the same nine members in the same order, and any other
 * value, such as an undefined integer cast to the enum, throws ArgumentException, so a member
 * added to the enum must be added to all three methods.
 */
using Cydevex.JukeDoX.Documents.Word;
using System;
using System.Windows.Media;

namespace Cydevex.JukeDoX.Documents {
    public static class JDXColorExtension {
        /// <summary>
        /// Returns the label shown to the user, a fixed Japanese word for each color.
        /// </summary>
        public static string GetDisplayName(this JDXColor col) {
            switch (col) {
                case JDXColor.Black:
                    return "黒";
                case JDXColor.White:
                    return "白";
                case JDXColor.Yellow:
                    return "黄色";
                case JDXColor.Blue:
                    return "青";
                case JDXColor.Red:
                    return "赤";
                case JDXColor.Green:
                    return "緑";
                case JDXColor.Aqua:
                    return "水色";
                case JDXColor.Pink:
                    return "ピンク";
                case JDXColor.Gray:
                    return "灰色";
                default:
                    // Reached only for values outside the nine named members.
                    throw new ArgumentException();
            }
        }
        /// <summary>
        /// Returns the predefined Color from System.Windows.Media.Colors that has the same name as
        /// the enum member.
        /// </summary>
        public static Color GetWindowsColor(this JDXColor col) {
            switch (col) {
                case JDXColor.Black:
                    return Colors.Black;
                case JDXColor.White:
                    return Colors.White;
                case JDXColor.Yellow:
                    return Colors.Yellow;
                case JDXColor.Blue:
                    return Colors.Blue;
                case JDXColor.Red:
                    return Colors.Red;
                case JDXColor.Green:
                    return Colors.Green;
                case JDXColor.Aqua:
                    return Colors.Aqua;
                case JDXColor.Pink:
                    return Colors.Pink;
                case JDXColor.Gray:
                    return Colors.Gray;
                default:
                    throw new ArgumentException();
            }
        }
        /// <summary>
        /// Returns the shared predefined brush from Brushes instead of creating a new one; WPF's
        /// predefined brushes are frozen, so callers can use them across threads but cannot change
        /// their color.
        /// </summary>
        public static System.Windows.Media.Brush  GetColorBrush(this JDXColor col) {
            switch (col) {
                case JDXColor.Black:
                    return Brushes.Black;
                case JDXColor.White:
                    return Brushes.White;
                case JDXColor.Yellow:
                    return Brushes.Yellow;
                case JDXColor.Blue:
                    return Brushes.Blue;
                case JDXColor.Red:
                    return Brushes.Red;
                case JDXColor.Green:
                    return Brushes.Green;
                case JDXColor.Aqua:
                    return Brushes.Aqua;
                case JDXColor.Pink:
                    return Brushes.Pink;
                case JDXColor.Gray:
                    return Brushes.Gray;
                default:
                    throw new ArgumentException();
            }
        }

    }
}
