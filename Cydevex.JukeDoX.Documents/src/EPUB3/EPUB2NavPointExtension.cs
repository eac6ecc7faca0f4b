/*
 * Extension methods that walk a tree of navigation entries. They test whether an entry links to a
 * given document URI, and they list an entry's nested entries depth-first in pre-order, either
 * with the entry itself or without it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    static class EPUB2NavPointExtension
    {
        public static bool IsPointing(this EPUB3Navigation self, Uri docUri)
        {
            // Entries that are not anchors carry no Ref, so they never match any document.
            if (self.IsAnchor)
            {
                var navUri = self.Ref.ToDocumentUri();
                return docUri == navUri;
            }
            else
            {
                return false;
            }
        }
        public static IEnumerable<EPUB3Navigation> GetSelfAndDescendants(this EPUB3Navigation self)
        {
            yield return self;
            foreach (var c in self.Children.SelectMany(c => c.GetSelfAndDescendants()))
            {
                yield return c;
            }
            yield break;
        }

        public static IEnumerable<EPUB3Navigation> GetDescendants(this EPUB3Navigation self)
        {
            foreach (var c in self.Children.SelectMany(c => c.GetSelfAndDescendants()))
            {
                yield return c;
            }
            yield break;
        }

        public static bool HasOtherDocumentChild(this EPUB3Navigation self, Uri docUri)
        {
            // True when any nested entry, at any depth, is not an anchor or points somewhere other
            // than docUri; an entry with no children gives false.
            return self.GetDescendants().Any(c => !c.IsPointing(docUri));
        }

        public static IEnumerable<EPUB3Navigation> GetAllNavPoints(this IList<EPUB3Navigation> array)
        {
            return array.SelectMany(n => n.GetSelfAndDescendants());
        }
    }
}
