/*
 * Holds text view settings for font size, font family and four colors. Property change events let
 * bound views update, and Reset puts all of them back.
 */
using System.ComponentModel;

namespace Cydevex.JukeDoX.Documents
{
    public interface IViewSetting : INotifyPropertyChanged
    {
        int TextFontSize { get; set; }
        string FontFamily { get; set; }
        JDXColor TextForeColor { get; set; }
        JDXColor TextBackColor { get; set; }
        JDXColor TextHighlightBackColor { get; set; }
        JDXColor TextTagColor { get; set; }

        void Reset();
    }

    /// <summary>
    /// Members take implicit values 0 through 8, with Black as 0 and Gray as 8, so reordering them
    /// changes each member's number.
    /// </summary>
    public enum JDXColor
    {
        Black,
        White,
        Yellow,
        Blue,
        Red,
        Green,
        Aqua,
        Pink,
        Gray,
    }
}
