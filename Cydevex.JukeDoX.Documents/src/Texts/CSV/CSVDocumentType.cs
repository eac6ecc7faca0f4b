/*
 * Describes the CSV input type and accepts a path by its extension.
 */
using Cydevex.JukeDoX.Documents.Reader;
using System;
using System.IO;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.Texts.CSV
{
    public class CSVDocumentType : IDocumentType
    {
        public string Name { get; } = "CSV";

        public string Description { get; } = "CSVファイル";

        public string[] Extensions { get; } = new[] { ".csv" };

        public string Filter { get; } = "CSVファイル (*.csv)|*.csv";

        public bool IsSupported(string path)
        {
            var ext = Path.GetExtension(path);
            // The match ignores case, so ".CSV" is accepted. GetExtension returns only the last
            // extension, so "data.csv.bak" is rejected.
            return this.Extensions.Any(e => ext.EndsWith(e, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
