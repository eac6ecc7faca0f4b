using System;
using System.Runtime.InteropServices;
using System.Security;


namespace Cydevex.JukeDoX.Documents.xdoc2txt
{
    /// <summary>
    /// Keeps xd2txlib.dll loaded for its lifetime. The delegate is valid only while the module
    /// stays loaded.
    /// </summary>
    class Xdoc2txtWrapper : IDisposable
    {
        static readonly string dllName = "xd2txlib.dll";
        static readonly string funcName = "ExtractText";

        IntPtr hModule;
        ExtractTextDelegate extractText;

        public Xdoc2txtWrapper()
        {
            hModule = NativeMethods.LoadLibrary(dllName);
            // If LoadLibrary fails, hModule is zero, GetProcAddress returns zero and
            // GetDelegateForFunctionPointer throws, so the constructor fails.
            var procAddress = NativeMethods.GetProcAddress(hModule, funcName);
            extractText = Marshal.GetDelegateForFunctionPointer<ExtractTextDelegate>(procAddress);
        }

        public string ExtractText(string path)
        {
            var text = "";
            // false asks for the body text, while ExtractProperty passes true. The native side
            // fills text through the BSTR reference.
            extractText(path, false, ref text);
            return text;
        }

        public string ExtractProperty(string path)
        {
            var text = "";
            extractText(path, true, ref text);
            return text;
        }

        #region dispose pattern

        bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Only an explicit Dispose frees the module; the finalizer path leaves it loaded.
                if (disposing)
                {
                    // The delegate is dropped before FreeLibrary so this instance never calls into
                    // an unloaded module.
                    this.extractText = null;
                    NativeMethods.FreeLibrary(hModule);
                    hModule = IntPtr.Zero;
                }

                disposedValue = true;
            }
        }

        ~Xdoc2txtWrapper()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion dispose pattern


        #region source
        /// <summary>
        /// Win32 API
        /// </summary>
        static class NativeMethods
        {
            /// <summary>
            /// Loads the specified module into the address space of the calling process. 
            /// The specified module may cause other modules to be loaded. 
            /// For additional load options, use the LoadLibraryEx function.
            /// </summary>
            /// <param name="lpFileName">
            /// The name of the module. This can be either a library module (a .dll file) or an executable module (an .exe file).
            /// </param>
            /// <returns>
            /// If the function succeeds, 
            /// the return value is a handle to the module.
            /// If the function fails, 
            /// the return value is NULL.
            /// To get extended error information, call GetLastError.
            /// </returns>
            [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
            internal static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPWStr)] string lpFileName);


            [DllImport("kernel32", SetLastError = true)]
            internal static extern bool FreeLibrary(IntPtr hModule);


            /// <summary>
            /// GetProcAddress has only an ANSI form, hence CharSet.Ansi for the export name.
            /// </summary>
            [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Ansi)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);
        }
        [return: MarshalAs(UnmanagedType.I4)]
        public delegate int ExtractTextDelegate([MarshalAs(UnmanagedType.LPWStr)] string path, [MarshalAs(UnmanagedType.U1)]bool bProp, [MarshalAs(UnmanagedType.BStr)] ref string text);
        #endregion source
    }
}
