/*
 * Links a RichTextBox to the viewer and exposes its document sync and selection state as reactive
 * properties. It also carries view settings, zoom over font sizes between a minimum and a maximum,
 * and tag input. Queries for the caret, the selection and the text around them complete the
 * surface.
 */
using Reactive.Bindings;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace Cydevex.JukeDoX.Documents
{
    public interface IViewerService : INotifyPropertyChanged
    {
        void SetRichTextBox(RichTextBox rtb);
        bool IsTextEditReady { get; }

        /// <summary>
        /// ReadOnlyReactiveProperty holds the latest value and notifies subscribers whenever that
        /// value changes.
        /// </summary>
        ReadOnlyReactiveProperty<FlowDocumentSync> DocumentSync { get; }
        ReadOnlyReactiveProperty<bool> TextSelected { get; }

        IReadOnlyList<NamedJDXColor> JDXColors { get; }
        IViewSetting Setting { get; }

        IList<int> TextFontSizes { get; }
        int TextFontSizeMin { get; }
        int TextFontSizeMax { get; }

        void ZoomIn();
        void ZoomOut();

        void InputTag(string tag, string value);

        /// <summary>
        /// Caret and selection queries return positions as ParagraphOffset or DocumentRange values
        /// rather than as raw text.
        /// </summary>
        ParagraphOffset GetCaret();
        DocumentRange GetCaretToViewEnd();

        DocumentRange GetTextSelection();
        string GetSelectedText();
        string GetSelectedTextBefore();
        string GetTextFromCaret();

        void SyncDoc();
    }
}
