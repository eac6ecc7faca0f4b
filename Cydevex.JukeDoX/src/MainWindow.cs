/*
 * Builds the main window in code: a menu bar, a three-column grid holding the file list, the
 * chapter tree and a rich text view with splitters between them, and a status line. Selection in
 * the lists is passed to DocumentManager. Changes to CurrentFile and CurrentDocument come back
 * through property observers, so both sides stay in step. Playback position, DAISY progress and
 * document notifications appear as a text selection, status text or message boxes. Each menu item
 * runs one job through the App's services and catches its own exceptions. Closing the window asks
 * before discarding changed documents.
 */
using Cydevex.JukeDoX.ChapterList;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.EBookOut.DAISY;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.WindowManaging;
using Microsoft.VisualBasic;
using Reactive.Bindings.Extensions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;

namespace Cydevex.JukeDoX
{
    /// <summary>
    /// メイン ウィンドウ(XAML なし)。左にファイル一覧、中央にチャプター、右に文書を表示する。
    /// メニューは分野ごとに一つ。Each menu item runs one job through the classes App created.
    /// </summary>
    public class MainWindow : Window
    {
        /// <summary>
        /// The services are read from this App, so the window can only be built after App.OnStartup
        /// has created them.
        /// </summary>
        private readonly App app;
        private readonly Menu menu = new Menu();
        /// <summary>
        /// Extended selection lets several files be chosen; all of them become the current files.
        /// </summary>
        private readonly ListBox fileList = new ListBox() { SelectionMode = SelectionMode.Extended };
        private readonly TreeView chapters = new TreeView();
        /// <summary>
        /// AcceptsTab keeps Tab in the document instead of moving focus.
        /// </summary>
        private readonly RichTextBox view = new RichTextBox() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, AcceptsTab = true };
        private readonly TextBlock status = new TextBlock();

        public MainWindow(App app)
        {
            this.app = app;
            this.Title = "JukeDoX";
            this.Width = 1000;
            this.Height = 700;

            this.menu.Items.Add(this.CreateFileMenu());
            this.menu.Items.Add(this.CreateFileListMenu());
            this.menu.Items.Add(this.CreateViewMenu());
            this.menu.Items.Add(this.CreatePlayMenu());
            this.menu.Items.Add(this.CreateExportMenu());
            this.menu.Items.Add(this.CreateHelpMenu());

            var docman = app.DocumentManager;

            // ファイル一覧: 選んだファイルが現在のファイルになる
            this.fileList.ItemsSource = docman.FileList;
            // With nothing selected, SelectedItem is null and the current file is cleared.
            this.fileList.SelectionChanged += (s, e) =>
                docman.SetCurrentFiles(this.fileList.SelectedItem as DocumentFile, this.fileList.SelectedItems.Cast<DocumentFile>().ToList());
            // The check matters: setting SelectedItem in an Extended list drops the other selected
            // files, so skipping an equal value keeps a multiple selection intact.
            docman.ObserveProperty(d => d.CurrentFile).Subscribe(f =>
            {
                if (this.fileList.SelectedItem != f) this.fileList.SelectedItem = f;
            });

            // チャプター: 先頭の「全てのチャプター」と文書のチャプター
            var template = new HierarchicalDataTemplate() { ItemsSource = new Binding(nameof(JDXChapter.Children)) };
            // Each node shows the chapter's Name; the template's ItemsSource binding to Children
            // makes the tree recurse.
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding(nameof(JDXChapter.Name)));
            template.VisualTree = name;
            this.chapters.ItemTemplate = template;
            this.chapters.SelectedItemChanged += (s, e) =>
            {
                // SelectedItem is null when the selection is cleared, and the type test ignores
                // that.
                if (this.chapters.SelectedItem is JDXChapter c) docman.SetCurrentChapter(c);
            };
            // The dummy root goes first, then the top-level chapters: chapters A and B show as
            // root, A, B. With no document the tree is emptied.
            docman.ObserveProperty(d => d.CurrentDocument).Subscribe(d =>
                this.chapters.ItemsSource = d == null ? null : new[] { d.DummyRootChapter }.Concat(d.ChapterTree.Children).ToList());

            // 文書: 現在の文書の FlowDocument を表示する
            app.Viewer.SetRichTextBox(this.view);
            // A null sync is replaced by an empty FlowDocument, so the view always has a document.
            app.Viewer.DocumentSync.Subscribe(sync => this.view.Document = sync?.Document ?? new FlowDocument());
            // Any change to the setting reapplies all five view properties.
            app.Viewer.Setting.PropertyChanged += (s, e) => this.ApplyViewSetting();
            this.ApplyViewSetting();

            // 再生位置: 読み上げている範囲を選択する (表示中の文書にある範囲だけ)
            this.view.IsInactiveSelectionHighlightEnabled = true;
            app.Playback.PlaybackPositionChanged += (s, e) =>
            {
                var range = e.TextToRead?.DocumentRange.GetTextRange();
                // A range from a document not shown, such as another file being read, cannot be
                // selected in this view and is skipped.
                if (range == null || !range.Start.IsInSameDocument(this.view.Document.ContentStart)) return;
                this.view.Selection.Select(range.Start, range.End);
                // Paragraph is null when the range does not start inside a paragraph; then the
                // view is not scrolled.
                range.Start.Paragraph?.BringIntoView();
            };

            // DAISY 出力の進み具合はステータス行
            app.DaisyWriter.Progress.ProgressChanged += (s, message) => this.status.Text = message;

            // 文書の通知: エラーはメッセージ ボックス、それ以外はステータス行
            app.Notifier.Notified += (s, n) => this.Dispatcher.BeginInvoke(new Action(() => this.ShowNotification(n)));

            // The first two columns are 200 wide and the third takes the rest.
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200) });
            grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(200) });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            AddColumn(grid, this.fileList, 0);
            AddColumn(grid, this.chapters, 1);
            AddColumn(grid, this.view, 2);
            // The splitters are added after the content of the same columns, so they sit on top at
            // each column's right edge.
            AddColumn(grid, new GridSplitter() { Width = 4, HorizontalAlignment = HorizontalAlignment.Right }, 0);
            AddColumn(grid, new GridSplitter() { Width = 4, HorizontalAlignment = HorizontalAlignment.Right }, 1);

            var statusBar = new StatusBar();
            statusBar.Items.Add(this.status);
            var dock = new DockPanel();
            // The grid is added last and fills the remaining space, because DockPanel's last child
            // fills by default.
            DockPanel.SetDock(this.menu, Dock.Top);
            DockPanel.SetDock(statusBar, Dock.Bottom);
            dock.Children.Add(this.menu);
            dock.Children.Add(statusBar);
            dock.Children.Add(grid);
            this.Content = dock;
        }

        private static void AddColumn(Grid grid, UIElement element, int column)
        {
            Grid.SetColumn(element, column);
            grid.Children.Add(element);
        }

        private MenuItem CreateFileMenu()
        {
            var docman = this.app.DocumentManager;
            var dialogs = this.app.Dialogs;
            // A null entry becomes a separator line in the menu.
            return Menu("ファイル(_F)",
                Item("開く(_O)...", () => Open(dialogs.ShowDocumentFile())),
                Item("DAISYフォルダを開く(_D)...", () => Open(dialogs.ShowDocumentFolder())),
                Item("新規作成(_N)", () => docman.CreateNew()),
                Item("貼り付けて新規作成(_P)", () => docman.CreateNew(Clipboard.GetText())),
                Item("読み込みを取り消す", () => docman.CancelLoading()),
                null,
                Item("上書き保存(_S)", () => WithDocument(f => docman.Save(f))),
                Item("名前を付けて保存(_A)...", () => WithDocument(f => docman.SaveAs(f))),
                Item("閉じる(_C)", () => { if (this.ConfirmDiscard(docman.CurrentFile)) docman.Close(docman.CurrentFile); }),
                null,
                Item("終了(_X)", () => this.Close()));

            // A cancelled dialog gives null, and then nothing is opened.
            Task Open(string path) => path == null ? Task.CompletedTask : docman.Open(new[] { path });
            // 保存は読み込み済みの現在の文書だけ
            Task WithDocument(Func<DocumentFile, Task> save) => docman.CurrentDocument == null ? Task.CompletedTask : save(docman.CurrentFile);
        }

        private MenuItem CreateFileListMenu()
        {
            var docman = this.app.DocumentManager;
            var dialogs = this.app.Dialogs;
            return Menu("ファイル一覧(_L)",
                Item("先頭へ", () => docman.FileList.MoveTop(docman.CurrentFile)),
                Item("上へ(_U)", () => docman.FileList.MoveUp(docman.CurrentFile)),
                Item("下へ(_D)", () => docman.FileList.MoveDown(docman.CurrentFile)),
                Item("末尾へ", () => docman.FileList.MoveBottom(docman.CurrentFile)),
                null,
                Item("一覧を開く(_O)...", () =>
                {
                    var path = dialogs.ShowLoadPlaylistDialog();
                    // Only entries not already in the list are added, and each of those is loaded.
                    return path == null ? Task.CompletedTask : docman.LoadFileList(path);
                }),
                Item("一覧を保存(_S)...", () =>
                {
                    var path = dialogs.ShowSavePlaylistDialog();
                    if (path != null) docman.SaveFileList(path);
                }));
        }

        private MenuItem CreateViewMenu()
        {
            var viewer = this.app.Viewer;
            return Menu("表示(_V)",
                Item("拡大(_I)", () => viewer.ZoomIn()),
                Item("縮小(_O)", () => viewer.ZoomOut()),
                null,
                ColorMenu("文字の色", c => viewer.Setting.TextForeColor = c),
                ColorMenu("背景の色", c => viewer.Setting.TextBackColor = c),
                ColorMenu("強調の色", c => viewer.Setting.TextHighlightBackColor = c),
                null,
                Item("タグを挿入(_T)...", () =>
                {
                    // キャレットの位置に <タグ値> を挿入する
                    var tag = Interaction.InputBox("タグ", this.Title);
                    // InputBox returns an empty string on cancel, so cancelling the tag inserts
                    // nothing, while cancelling the value inserts the tag with an empty value.
                    if (tag.Length > 0) viewer.InputTag(tag, Interaction.InputBox("値", this.Title));
                }));
        }

        private MenuItem CreatePlayMenu()
        {
            var playback = this.app.Playback;
            // A checkable item flips IsChecked before Click runs, so the handler reads the new
            // state.
            var repeat = new MenuItem() { Header = "リピート(_R)", IsCheckable = true, IsChecked = playback.Setting.RepeatMode == RepeatMode.On };
            repeat.Click += (s, e) => playback.Setting.RepeatMode = repeat.IsChecked ? RepeatMode.On : RepeatMode.Off;
            return Menu("再生(_P)",
                Item("再生(_P)", () => playback.Play()),
                Item("一時停止(_A)", () => playback.Pause()),
                Item("停止(_S)", () => playback.Stop()),
                null,
                PlayItem("カーソル位置から再生(_C)", () => playback.PlayFromCaret()),
                PlayItem("選択範囲を再生", () => playback.PlaySelection()),
                PlayItem("選択範囲を繰り返し再生", () => playback.PlaySelectionRepeat()),
                PlayItem("表のセルを再生", () =>
                {
                    if (this.app.DocumentManager.CurrentDocument.CurrentChapter.IsTableChapter) playback.PlayCell();
                }),
                null,
                Item("前の位置", () => playback.PrevPosition()),
                Item("次の位置", () => playback.NextPosition()),
                Item("前のチャプター", () => playback.PrevChapter()),
                Item("次のチャプター", () => playback.NextChapter()),
                Item("前のファイル", () => playback.PrevFile()),
                Item("次のファイル", () => playback.NextFile()),
                null,
                repeat);

            // 読み込み済みの現在の文書があるときだけ
            MenuItem PlayItem(string header, Action run) => Item(header, () => { if (playback.CanStartPlayback) run(); });
        }

        private MenuItem CreateExportMenu()
        {
            var writer = this.app.DaisyWriter;
            return Menu("出力(_E)",
                Item("DAISY 2.02 で出力(_D)...", () => this.ExportDaisy()),
                Item("出力を取り消す", () => writer.Cancel()));
        }

        /// <summary>
        /// 現在の文書を、選んだフォルダへ DAISY 2.02 で出力する
        /// </summary>
        private Task ExportDaisy()
        {
            var file = this.app.DocumentManager.CurrentFile;
            // The folder dialog is skipped when there is no loaded document or an export is
            // already running; both cases end at once.
            var folder = file?.Document == null || this.app.DaisyWriter.IsProcessing ? null : this.app.Dialogs.ShowDocumentFolder();
            if (folder == null) return Task.CompletedTask;

            // Takes the first property of that type, or null if the document has none.
            string Prop(PropertyType type) => file.Document.Properties.FirstOrDefault(p => p.Type == type)?.Value;
            var info = new DaisyInfo()
            {
                Title = file.GetTitle(),
                Creator = Prop(PropertyType.DcCreator),
                Description = Prop(PropertyType.DcDescription),
                Publisher = Prop(PropertyType.DcPublisher),
                Subject = Prop(PropertyType.DcSubject),
                Narrator = this.app.VoiceSetting.SAPIName,
                Date = DateTime.Today.ToString("yyyy-MM-dd"),
                Identifier = Guid.NewGuid().ToString(),
                Language = this.app.Voice.SAPI.GetLanguage(this.app.VoiceSetting.SAPIName)?.Code,
            };
            // The writer reports its progress to the status line through the handler set in the
            // constructor.
            return this.app.DaisyWriter.Save(folder, file, info);
        }

        private MenuItem CreateHelpMenu()
        {
            return Menu("ヘルプ(_H)",
                Item("更新の確認(_U)", () => this.app.UpdateCheck.ShowUpdateCheck()));
        }

        private MenuItem ColorMenu(string header, Action<JDXColor> set)
        {
            // One item for each colour the viewer offers, each setting that colour.
            return Menu(header, this.app.Viewer.JDXColors.Select(c => Item(c.DisplayValue, () => set(c.Value))).ToArray());
        }

        /// <summary>
        /// A null item becomes a separator.
        /// </summary>
        protected static MenuItem Menu(string header, params MenuItem[] items)
        {
            var menu = new MenuItem() { Header = header };
            foreach (var item in items)
            {
                // The cast to object lets ?? choose between a MenuItem and a Separator.
                menu.Items.Add(item ?? (object)new Separator());
            }
            return menu;
        }

        protected MenuItem Item(string header, Action run)
        {
            // The action is wrapped in a finished task, so both overloads share the same error
            // handling.
            return Item(header, () => { run(); return Task.CompletedTask; });
        }

        /// <summary>
        /// Runs the job on click; an exception is shown to the user instead of ending the program.
        /// </summary>
        protected MenuItem Item(string header, Func<Task> run)
        {
            var item = new MenuItem() { Header = header };
            // Inside this async handler, an exception thrown before or after the await is caught
            // and only its message is shown.
            item.Click += async (s, e) =>
            {
                try
                {
                    await run();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            };
            return item;
        }

        private void ApplyViewSetting()
        {
            var setting = this.app.Viewer.Setting;
            this.view.FontSize = setting.TextFontSize;
            // The font family is built from the name stored in the setting.
            this.view.FontFamily = new FontFamily(setting.FontFamily);
            this.view.Foreground = setting.TextForeColor.GetColorBrush();
            this.view.Background = setting.TextBackColor.GetColorBrush();
            this.view.SelectionBrush = setting.TextHighlightBackColor.GetColorBrush();
        }

        private void ShowNotification(Notification n)
        {
            // An error shows a message box and also stays in the status line.
            if (n.Type == Notification.NotificationType.Error)
            {
                MessageBox.Show(this, n.Message, this.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            this.status.Text = n.Message;
        }

        /// <summary>
        /// 変更のある文書なら、保存せずに閉じてよいか尋ねる
        /// </summary>
        private bool ConfirmDiscard(DocumentFile file)
        {
            // Returns true without asking when there is no file, no loaded document or no change.
            if (file?.Document == null || !file.Document.IsDirty()) return true;
            var text = string.Format("{0}は変更されています。保存せずに閉じますか?", file.FileName);
            return MessageBox.Show(this, text, this.Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // All stops at the first No, so later files are not asked: with three files and a No
            // for the second, the third is skipped and the window stays open.
            e.Cancel = !this.app.DocumentManager.FileList.All(this.ConfirmDiscard);
            base.OnClosing(e);
        }
    }
}
