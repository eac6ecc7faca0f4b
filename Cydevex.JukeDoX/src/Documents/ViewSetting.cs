/*
 * Holds the text view's appearance options as a serializable object that raises PropertyChanged
 * when any of them changes. These are the font size, the font family and four colors. The
 * constructor sets the defaults directly, and Reset restores the same defaults through the
 * setters, so listeners see each value that actually changes.
 */
using Cydevex.JukeDoX.Documents;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Cydevex.JukeDoX.Documents
{
    [Serializable]
    public class ViewSetting : IViewSetting, INotifyPropertyChanged
    {


        private int _TextFontSize;
        private string _FontFamily;
        private JDXColor _TextForeColor;
        private JDXColor _TextBackColor;
        private JDXColor _TextHighlightBackColor;
        private JDXColor _TextTagColor;

        public ViewSetting()
        {
            // 16 is also the size ViewerService falls back to when the current size is not in its
            // zoom list.
            _TextFontSize = 16;
            // The default family is the string form of the WPF system message font at construction
            // time, so it depends on the machine's settings.
            _FontFamily = SystemFonts.MessageFontFamily.ToString();
            _TextForeColor = JDXColor.Black;
            _TextBackColor = JDXColor.White;
            _TextHighlightBackColor = JDXColor.Yellow;
            _TextTagColor = JDXColor.Blue;
        }

        /// <summary>
        /// テキスト ビューのフォント サイズ
        /// </summary>
        public int TextFontSize {
            get { return _TextFontSize; }
            set { SetField(ref _TextFontSize, value); }
        }

        /// <summary>
        /// テキスト ビューのフォント名
        /// </summary>
        public string FontFamily {
            get { return _FontFamily; }
            set { SetField(ref _FontFamily, value); }
        }

        public JDXColor TextForeColor {
            get { return _TextForeColor; }
            set { SetField(ref _TextForeColor, value); }
        }

        public JDXColor TextBackColor {
            get { return _TextBackColor; }
            set { SetField(ref _TextBackColor, value); }
        }

        public JDXColor TextHighlightBackColor {
            get { return _TextHighlightBackColor; }
            set { SetField(ref _TextHighlightBackColor, value); }
        }

        public JDXColor TextTagColor {
            get { return _TextTagColor; }
            set { SetField(ref _TextTagColor, value); }
        }

        public void Reset()
        {
            this.TextFontSize = 16;
            // The system font is read again on each Reset, so a changed system font gives a
            // different default.
            this.FontFamily = SystemFonts.MessageFontFamily.ToString();
            this.TextForeColor = JDXColor.Black;
            this.TextBackColor = JDXColor.White;
            this.TextHighlightBackColor = JDXColor.Yellow;
            this.TextTagColor = JDXColor.Blue;

        }


        #region INotifyPropertyChanged 実装

        /// <summary>
        /// Subscribers are not serialized, so a deserialized instance starts with none.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Uses the type's default equality. An unchanged value returns false without notifying.
        /// </summary>
        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }
        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion
    }
}
