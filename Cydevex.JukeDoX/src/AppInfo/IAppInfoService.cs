using System;
using System.Reactive.Linq;
using System.Reactive;
using Cydevex.JukeDoX;
using Cydevex.JukeDoX.AppInfo;

namespace Cydevex.JukeDoX.AppInfo
{
    /// <summary>
    /// アプリ情報
    /// </summary>
    public interface IAppInfoService
    {
        /// <summary>
        /// アプリ名
        /// </summary>
        string GetAppProduct();
        /// <summary>
        /// バージョン
        /// </summary>
        /// <returns></returns>
        Version GetAppVer();
        /// <summary>
        /// 著作権表示
        /// </summary>
        /// <returns></returns>
        string GetAppCopyright();

    }
    /// <summary>
    /// Each member holds the license text of the third-party library it is named after.
    /// </summary>
    public interface ILicenseInfo
    {
        /// <summary>
        /// ANGLES CSharp使用ライセンス
        /// </summary>
        string ANGLESharp { get; }

        /// <summary>
        /// IKVM使用ライセンス
        /// </summary>
        string IKVM { get; }

        /// <summary>
        /// NAudio使用ライセンス
        /// </summary>
        string NAudio { get; }

        /// <summary>
        /// Open XML SDK使用ライセンス
        /// </summary>
        string OpenXMLSDK { get; }

        /// <summary>
        /// Pdfbox使用ライセンス
        /// </summary>
        string PDFBox { get; }

        /// <summary>
        /// ReactiveProperty使用ライセンス
        /// </summary>
        string ReactiveProperty { get; }

        /// <summary>
        /// Reactive Extension使用ライセンス
        /// </summary>
        string Rx { get; }

        /// <summary>
        /// UNITY 使用ライセンス
        /// </summary>
        string UNITY { get; }

        /// <summary>
        /// Windows API CodePack使用ライセンス
        /// </summary>
        string WindowsAPICodePack { get; }
    }
}
