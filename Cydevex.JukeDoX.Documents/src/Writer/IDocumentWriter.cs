/*
 * Saving is asynchronous and takes a target path, the chapter tree, the property and ruby lists,
 * and origpath; ISaveDocumentType repeats the reader descriptor's members for writers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.MetaData;
using Cydevex.JukeDoX.Documents.Ruby;

namespace Cydevex.JukeDoX.Documents.Writer
{
    public interface IDocumentWriter
    {
        Task Save(string path, ChapterTree chapters, IList<Property> props, IList<RubyInfo> rubies, string origpath);
    }

    public interface ISaveDocumentType
    {
        string Name { get; }
        string Description { get; }
        string[] Extensions { get; }
        string Filter { get; }
        bool IsSupported(string path);
    }
}
