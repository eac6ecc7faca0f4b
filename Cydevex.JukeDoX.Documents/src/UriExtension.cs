using System;

namespace Cydevex.JukeDoX.Documents
{
    static class UriExtension
    {
        public static Uri Combine(this Uri baseUri, string relPath)
        {
            // 先頭のスラッシュは、絶対参照にして最後のパス以外をバラバラにしてしまう
            relPath = relPath.TrimStart('/');
            // With the slash removed, the path is appended under the base's folder instead of
            // replacing the base's whole path.
            return new Uri(baseUri, relPath);
        }

        public static Uri ToDocumentUri(this Uri self)
        {
            var baseuri = new Uri("http://example.com");
            return new Uri(baseuri, self.LocalPath);
        }
    }
}
