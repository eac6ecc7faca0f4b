/*
 * Asks the injected checker for the latest version and reports the result in message boxes. It
 * shows a warning if the check failed, a notice if no newer version exists, or a yes/no prompt
 * that opens the update page when the user answers Yes.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;

namespace Cydevex.JukeDoX.UpdateCheck
{
    /// <summary>
    /// 更新を確認して結果を表示する。新しい版があれば、その案内ページを開くか尋ねる。
    /// </summary>
    public class UpdateChekerService : IUpdateChekerService
    {
        private readonly IUpdateChecker checker;
        private readonly Version localVersion;

        public UpdateChekerService(IUpdateChecker checker, Version localVersion)
        {
            this.checker = checker;
            this.localVersion = localVersion;
        }

        public async Task ShowUpdateCheck()
        {
            var info = await this.checker.CheckUpdate();
            if (info.HasError)
            {
                MessageBox.Show("更新の確認に失敗しました。", "更新の確認", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // A false result is taken to mean the local version is already current.
            if (!info.CheckUpdate(this.localVersion))
            {
                MessageBox.Show(string.Format("最新の版です({0})。", this.localVersion), "更新の確認");
                return;
            }
            var text = string.Format("新しい版 {0} があります(現在 {1})。案内のページを開きますか?", info.RemoteVersion, this.localVersion);
            if (MessageBox.Show(text, "更新の確認", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                // Runs only after the user answers Yes, and hands the page's absolute URI to
                // Process.Start.
                Process.Start(info.UpdateUri.AbsoluteUri);
            }
        }
    }
}
