/*
 * Describes the PowerPoint document type: a display name, the .pptx and .ppsx extensions, a
 * file-dialog filter and an extension check that ignores case.
 */
using System;
using System.IO;
using Cydevex.JukeDoX.Documents.Reader;

namespace Cydevex.JukeDoX.Documents.PowerPoint
{
	public class PptxDocumentType : IDocumentType
	{
		/// <summary>
		/// For example, "deck.PPSX" matches, while "deck.ppt" does not, because ".ppt" ends with
		/// neither listed extension.
		/// </summary>
		public bool IsSupported(string path)
		{
			var x = Path.GetExtension(path);
			foreach (var ext in this.Extensions)
				if (x.EndsWith(ext, StringComparison.InvariantCultureIgnoreCase))
					return true;
			return false;
		}

		public string Name { get; } = "PowerPoint";

		public string Description { get; } = "PowerPointプレゼンテーション";

		public string[] Extensions { get; } = new string[]
		{
			".pptx",
			".ppsx"
		};

		public string Filter { get; } = "PowerPointプレゼンテーション (*.pptx,*.ppsx)|*.pptx;*.ppsx";
	}
}
