/*
 * Starts the WPF program: Main runs one App, and its OnStartup builds every service from default
 * settings, in an order that follows their constructor dependencies. The folder service, reader
 * and writer selectors, dialogs and voice go into DocumentManager. The viewer, playback and DAISY
 * writer are then built on top of it. The main window gets the App and reads these services from
 * its properties, so they must all exist before it is created. After the window is shown, the
 * saved file list is loaded and then the command-line paths are opened. On exit the list is saved,
 * temporary files are deleted and the collected objects are disposed.
 */
using Cydevex.Audio;
using Cydevex.JukeDoX.Dialog;
using Cydevex.JukeDoX.Documents;
using Cydevex.JukeDoX.EBookOut.DAISY;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX.Playback;
using Cydevex.JukeDoX.UpdateCheck;
using Cydevex.JukeDoX.Voices;
using System;
using System.Configuration;
using System.Reactive.Disposables;
using System.Reflection;
using System.Windows;

// 辞書のエクスポート名 "JukeDoX3" に合わせた版。更新の確認はこの版と比べる。
[assembly: AssemblyVersion("3.0.0.0")]

namespace Cydevex.JukeDoX
{
    /// <summary>
    /// プログラムの開始。本物のクラスを一度だけ作り、コマンド ラインのファイルを開いて、
    /// メイン ウィンドウを表示する。終了時に一時ファイルを消し、作ったものを破棄する。
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// WPF windows and the file dialogs need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Run starts the dispatcher loop; OnStartup is raised from inside it.
            new App().Run();
        }

        /// <summary>
        /// Holds the objects to dispose at exit; only the voice control and the playback service
        /// are added to it.
        /// </summary>
        private readonly CompositeDisposable trash = new CompositeDisposable();

        public VoiceSetting VoiceSetting { get; private set; }
        public VoiceControl Voice { get; private set; }
        public DocumentNotifier Notifier { get; private set; }
        public DocumentDialogService Dialogs { get; private set; }
        public DocumentManager DocumentManager { get; private set; }
        public ViewerService Viewer { get; private set; }
        public IUpdateChekerService UpdateCheck { get; private set; }
        public PlaybackService Playback { get; private set; }
        public DaisyWriter DaisyWriter { get; private set; }

        /// <summary>
        /// Because this is async void, the awaits at the end let the message loop run while files
        /// load; an exception from those loads is not handled in this method.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var folder = new AppFolderService();
            // 設定はすべて既定値から始める
            var readerSetting = new ReaderSetting();
            var viewSetting = new ViewSetting();
            this.VoiceSetting = new VoiceSetting();
            var playbackSetting = new PlaybackSetting();
            var encodeSetting = new EncodeSetting();
            var documentConfig = new DocumentConfig(folder);

            // The voice is registered for disposal right after it is built, so it is released at
            // exit even though later objects share it.
            this.Voice = new VoiceControl(new VoiceControlInitInfo(folder), this.VoiceSetting);
            this.trash.Add(this.Voice);
            this.Notifier = new DocumentNotifier();
            var readCache = new DocumentReadCacheService(folder);
            var readers = new ReaderSelector(readerSetting, readCache);
            var writers = new WriterSelector();
            var rubySaver = new AutoRubySaver(readerSetting, this.Voice);
            this.Dialogs = new DocumentDialogService(readers, writers, documentConfig);
            // The dialogs and the manager are given the same reader and writer selector objects,
            // so the dialog filters and the loading and saving come from one place.
            this.DocumentManager = new DocumentManager(readers, writers, this.Notifier, rubySaver, playbackSetting,
                this.Dialogs, documentConfig, new FileListReader(), new FileListWriter());
            this.Viewer = new ViewerService(this.DocumentManager, viewSetting);
            var encoder = new VoiceEncoder(encodeSetting);
            // Playback takes the manager, voice and viewer, so it can only be built after all
            // three.
            this.Playback = new PlaybackService(playbackSetting, this.DocumentManager, this.Voice, this.Viewer);
            this.trash.Add(this.Playback);
            // UI スレッドで作るので、DaisyWriter の Progress はこのスレッドで報告する
            this.DaisyWriter = new DaisyWriter(this.Voice, encoder);

            // AppSettings returns null when the key is absent, and that null is passed on
            // unchanged.
            var url = ConfigurationManager.AppSettings["UpdateCheckUrl"];
            // The running version that is compared is the assembly version declared at the top of
            // this file.
            this.UpdateCheck = new UpdateChekerService(new UpdateCheker(url), Assembly.GetExecutingAssembly().GetName().Version);

            // The window's constructor reads the services from the App, so it must come after
            // every property above is set.
            var window = new MainWindow(this);
            this.MainWindow = window;
            window.Show();

            // 前回のファイル一覧 (既定のファイルリスト) に続けて、コマンド ラインのファイルを開く
            await this.DocumentManager.LoadFileList();
            // Open does not add a path that the list already holds, so a command-line file from
            // the last list is made current and loaded again rather than listed twice; with no
            // arguments it does nothing.
            await this.DocumentManager.Open(e.Args);
        }

        /// <summary>
        /// DocumentManager is null if startup stopped before creating it, hence the
        /// null-conditional calls.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            this.DocumentManager?.SaveFileList();
            this.DocumentManager?.DeleteTempFiles();
            // Disposal comes after the list is saved and the temporary files are deleted.
            this.trash.Dispose();
            base.OnExit(e);
        }
    }
}
