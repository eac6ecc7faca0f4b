/*
 * Result of a document reader: the chapter tree, the metadata properties and the ruby information,
 * which the PDF and PowerPoint readers leave empty.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Ruby;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.Reader
{
	public class DocumentPackage
	{
		public ChapterTree ChapterTree { get; set; }
		public IList<Property> Properties { get; set; }

		public IList<RubyInfo> Rubies { get; set; }
	}
}
