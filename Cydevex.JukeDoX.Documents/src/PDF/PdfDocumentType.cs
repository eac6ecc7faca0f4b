/*
 * Describes the PDF document type: a display name, its extension list, a file-dialog filter and an
 * extension check for paths.
 */
using System;
using System.IO;
using Cydevex.JukeDoX.Documents.Reader;

namespace Cydevex.JukeDoX.Documents.PDF
{
	public class PdfDocumentType : IDocumentType
	{
		/// <summary>
		/// The check ignores case, so "a.PDF" matches; a path with no extension gives an empty
		/// string and false.
		/// </summary>
		public bool IsSupported(string path)
		{
			var x = Path.GetExtension(path);
			foreach (var ext in this.Extensions)
				if (x.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
					return true;
			return false;
		}
		public string Name { get; } = "PDF";

		public string Description { get; } = "PDF";

		public string[] Extensions { get; } = new string[] { ".pdf" };

		public string Filter { get; } = "PDF文書 (*.pdf)|*.pdf";
	}
}
