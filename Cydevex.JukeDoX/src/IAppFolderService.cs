/*
 * Exposes the application's folder paths, from the executable's folder to user and temporary
 * folders, as read-only strings.
 */
using System.Reactive.Linq;
using System.Reactive;
using Cydevex.JukeDoX;

namespace Cydevex.JukeDoX
{
    public interface IAppFolderService
    {
        string ExeFolder { get; }        // exeファイルのあるフォルダ
        string SystemFolder { get;}     // ドキュメントファイルのフォルダ
        string UserRomingFolder { get;}  // ユーザフォルダ
        string UserLocalFolder { get;}  // ユーザフォルダ
        string TempFolder { get; }  //テンポラリ フォルダ
    }
}
