/*
 * Describes the .xlsx document type and accepts a path whose extension ends with .xlsx, ignoring
 * case, so "Book.XLSX" matches and a path without an extension does not.
 */
using System;
using System.IO;
using System.Linq;
using Cydevex.JukeDoX.Documents.Reader;

namespace Cydevex.JukeDoX.Documents.Excel
{
    public class XlsxDocumentType : IDocumentType
    {
        public string Name { get; } = "Excel";

        public string Description { get; } = "Excelスプレッドシート";

        public string[] Extensions { get; } = new string[] { ".xlsx" };

        public string Filter { get; } = "Excelスプレッドシート (*.xlsx)|*.xlsx";

        public bool IsSupported(string path)
        {
            var ext = Path.GetExtension(path);
            return this.Extensions.Any(e => ext.EndsWith(e, StringComparison.InvariantCultureIgnoreCase));
        }
    }
}
