/*
 * Describes the file kinds that xdoc2txt reads. A static table pairs application names with
 * extensions, and the constructor flattens that table into Extensions and builds the open-dialog
 * filter string. IsSupported compares a path's extension with each listed extension, ignoring
 * case.
 */
using Cydevex.JukeDoX.Documents.Reader;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.xdoc2txt
{
    /// <summary>
    /// xdoc2txtで読み込めるドキュメント情報
    /// </summary>
    public class Xdoc2txtDocumentType : IDocumentType
    {
        #region private field

        /// <summary>
        /// The order of this table sets the order of Extensions and of the filter entries.
        /// </summary>
        static readonly xdoc2txtType[] types = new xdoc2txtType[] {
            new xdoc2txtType("リッチテキスト",new[]{ ".rtf" }),
            new xdoc2txtType("Word",new[]{ ".doc" }),
            new xdoc2txtType("Excel",new[]{ ".xls" }),
            new xdoc2txtType("PowerPoint", new[]{ ".ppt" }),
            new xdoc2txtType("OpenOffice",new[]{ ".sxw",".sxc",".sxi",".sxd" }),
            new xdoc2txtType("OpenDocument", new[]{ ".odt",".ods",".odp" ,".odg"}),
            new xdoc2txtType("一太郎 ver5",new[]{ ".jaw" ,".jtw" }),
            new xdoc2txtType("一太郎 ver6",new[]{ ".jbw" ,".juw" }),
            new xdoc2txtType("一太郎 ver7",new[]{ ".jfw" ,".jvw" }),
            new xdoc2txtType("一太郎 ver8/9/10/11/12",new[]{ ".jtd" ,".jtt" }),
            new xdoc2txtType("OASYS/Win",new[]{ ".oas" ,".oa2" ,".oa3"}),
            new xdoc2txtType("新松/松5/松6", new[]{ ".bun" }),
            new xdoc2txtType("Lotus 123",new[]{ ".wj2" ,".wj3" ,".wk3" ,".wk4" ,".123" }),
            new xdoc2txtType("Windows3.1 Write", new[]{ ".wri" }),
            new xdoc2txtType("Webアーカイブ", new[]{ ".mht" }),
            new xdoc2txtType("HTML",new[]{ ".html" }),
        };

        #endregion private field

        #region public property
        
        /// <summary>
        /// エクステンションの配列
        /// </summary>
        public string[] Extensions { get; }

        /// <summary>
        /// 開くダイアログで識別するフィルタ文字列
        /// </summary>
        public string Filter { get; }

        /// <summary>
        /// IDocumentType implementation
        /// </summary>
        public string Name { get; } = "xdoc2txt";

        /// <summary>
        /// IDocumentType implementation
        /// </summary>
        public string Description { get; } = "xdoc2txt対応ファイル";


        #endregion public property

        #region public method

        /// <summary>
        /// フィルタを生成します
        /// "Word (*.doc)|*.doc|Excel (*.xls)|*.xls|...."
        /// </summary>
        public Xdoc2txtDocumentType()
        {
            // The extensions of all kinds form one array, starting ".rtf", ".doc", ".xls".
            Extensions = types.SelectMany(t => t.Extensions).ToArray();

            // Entries are joined with '|', which gives alternating description and pattern parts.
            Filter = string.Join("|", types.Select(CreateEntry));
        }
        /// <summary>
        /// IDocumentType implementation
        /// </summary>
        public bool IsSupported(string path)
        {
            // GetExtension returns the part from the last dot, so "A.DOC" gives ".DOC", which
            // matches ".doc". A path without an extension gives an empty string, which matches
            // nothing.
            string ext = System.IO.Path.GetExtension(path);
            foreach (var cl in Extensions)
            {
                if (ext.EndsWith(cl, System.StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion public method

        #region private method

        /// <summary>
        /// For example, OpenOffice becomes "OpenOffice
        /// (*.sxw,*.sxc,*.sxi,*.sxd)|*.sxw;*.sxc;*.sxi;*.sxd": commas in the shown label and
        /// semicolons in the pattern list.
        /// </summary>
        string CreateEntry(xdoc2txtType t)
        {
            var exts = t.Extensions.Select(e => "*" + e).ToArray();
            var cexts = string.Join(",", exts);
            var sexts = string.Join(";", exts);
            return t.AppName + " (" + cexts + ")|" + sexts;
        }
        #endregion private method
    }
    /// <summary>
    /// Holds one application name and the extensions that belong to it, as used by the table above.
    /// </summary>
    class xdoc2txtType
    {
        /// <summary>
        /// ファイルの種類を指定する
        /// </summary>
        public xdoc2txtType(string appname, string[] ext)
        {
            this.AppName = appname;
            this.Extensions = ext;
        }
        /// <summary>
        /// ファイルのアプリケーション名
        /// </summary>
        public string AppName { get; }

        /// <summary>
        /// ファイルのエクステンションの配列
        /// </summary>
        public string[] Extensions { get; }
    }
}
