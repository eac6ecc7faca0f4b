/*
 * Finds the bookmarks that enclose an element at its own sibling level. A null element gives an
 * empty sequence.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.Word
{
    internal static class OpenXmlElementExtension
    {
        public static IEnumerable<BookmarkStart> GetTargetBookmarkStart(this OpenXmlElement e)
        {
            if (e == null)
            {
                return Enumerable.Empty<BookmarkStart>();
            }

            var start = e.ElementsBefore().OfType<BookmarkStart>();
            var after_end = e.ElementsAfter().OfType<BookmarkEnd>();

            // A start counts only if an end with the same Id comes after the element. For example,
            // a start with id 3 before it and an end with id 3 after it match, but an id 3 end
            // before it does not.
            return start.Where(b => after_end.Any(a => a.Id.Value == b.Id.Value));
        }
    }
}
