using System.Runtime.InteropServices;

namespace Cydevex.JukeDoX.Documents.xdoc2txt
{
    // delegateキーワードを使ってExtractText型を宣言する
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate int ExtractText([MarshalAs(UnmanagedType.BStr)] string lpFileName, bool bProp, [MarshalAs(UnmanagedType.BStr)] ref string lpFileText);
}
