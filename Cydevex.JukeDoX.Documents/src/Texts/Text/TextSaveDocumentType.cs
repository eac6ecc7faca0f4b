/*
 * Describes the plain-text save type. IsSupported returns true as soon as one listed extension
 * matches the end of the path's extension, ignoring case, and false when none does.
 */
using Cydevex.JukeDoX.Documents.Writer;
using System;
using System.IO;

namespace Cydevex.JukeDoX.Documents.Texts.Text
{
    /// <summary>
    /// テキストファイルの保存に利用するプレゼンター
    /// </summary>
    public class TextSaveDocumentType : ISaveDocumentType
    {
        public string Name { get; } = "テキスト";

        public string Description { get; } = "テキストファイル";

        public string[] Extensions { get; } = new[] { ".txt" };

        public string Filter { get; } = "テキストファイル (*.txt)|*.txt";

        public bool IsSupported(string path)
        {
            var ext = Path.GetExtension(path);

            foreach (var item in this.Extensions)
            {
                if (ext.EndsWith(item, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
