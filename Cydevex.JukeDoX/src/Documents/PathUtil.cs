/*
 * Compares file paths after turning each into an absolute, upper-cased local path with no trailing
 * separator, so "C:\Docs\" and "c:\docs" compare equal.
 */
using System;
using System.IO;

namespace Cydevex.JukeDoX.Documents {
    static class PathUtil {
        public static bool Equals(string path1, string path2) {
            string n1 = PathUtil.Normalize(path1);
            string n2 = PathUtil.Normalize(path2);
            return StringComparer.InvariantCultureIgnoreCase.Equals(n1, n2);
        }

        /// <summary>
        /// A relative path makes the Uri constructor throw UriFormatException.
        /// </summary>
        public static string Normalize(string path) {
            return Path.GetFullPath(new Uri(path).LocalPath)
                       .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                       .ToUpperInvariant();
        }
    }
}
