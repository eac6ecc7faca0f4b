using Cydevex.JukeDoX.Documents.Writer;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.OpenXML.Word
{
    /// <summary>
    /// docxの保存に利用するプレゼンター
    /// </summary>
    public class DocxSaveDocumentType : ISaveDocumentType
    {
        /// <summary>
        /// ISaveDocumentType implementation
        /// </summary>
        public string Name { get; } = "Word";

        /// <summary>
        /// ISaveDocumentType implementation
        /// </summary>
        public string Description { get; } = "Word文書";

        /// <summary>
        /// ISaveDocumentType implementation
        /// </summary>
        public string[] Extensions { get; } = new string[] { ".docx" };

        /// <summary>
        /// ISaveDocumentType implementation
        /// </summary>
        public string Filter { get; } = "Word文書 (*.docx)|*.docx";

        /// <summary>
        /// ISaveDocumentType implementation
        /// </summary>
        public bool IsAudioBookSupported { get;}

        /// <summary>
        /// 指定したパスを開けるかどうか
        /// </summary>
        public bool IsSupported(string path)
        {
            // Only the last extension counts: "a.DOCX" matches, while "a.docx.bak" and "a.doc" do
            // not.
            string ext = System.IO.Path.GetExtension(path);
            return this.Extensions.Any(e =>
            {
                return ext.EndsWith(e, System.StringComparison.InvariantCultureIgnoreCase);
            });
        }
    }
}
