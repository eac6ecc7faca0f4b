/*
 * Declares cancellable asynchronous reading into a DocumentPackage, and a descriptor giving each
 * reader's name, description, extensions, filter and path check.
 */
using System.Threading;
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.Documents.Reader
{
    /// <summary>
    /// 読み取りアルゴリズムのインターフェースです
    /// </summary>
    public interface IDocumentReader
    {
        Task<DocumentPackage> Read(CancellationToken token);
    }

    /// <summary>
    /// ファイルとセットになっている読み取りアルゴリズムの情報を定義します
    /// </summary>
    public interface IDocumentType
    {
        string Name { get; }
        string Description { get; }
        string[] Extensions { get; }
        string Filter { get; }
        /// <summary>
        /// Support is decided from the file path alone.
        /// </summary>
        bool IsSupported(string path);
    }
}
