using System.Reactive.Linq;

namespace Cydevex.JukeDoX.Dialog
{
    /// <summary>
    /// アプリ起動単位のダイアログサービス
    /// </summary>
    public interface IAppDialogService
    {
        /// <summary>
        /// ヘルプを表示する
        /// </summary>
        void ShowHelp();

        /// <summary>
        /// WEBを表示する
        /// </summary>
        void ShowWebsite();

        /// <summary>
        /// バージョン情報を表示する
        /// </summary>
        void ShowAbout();

        /// <summary>
        /// 辞書フォルダを表示する
        /// </summary>
        void ShowDictionaryDirectory();

        /// <summary>
        /// 設定フォルダを表示する
        /// </summary>
        void ShowSettingDirectory();
    }

}
