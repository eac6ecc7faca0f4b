/*
 * Keys SMIL documents by their own URI, so lookup by URI works and adding a second document with
 * an equal URI throws ArgumentException.
 */
using System;
using Cydevex.JukeDoX.Documents.EBook;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal class DAISY2SmilCollection: System.Collections.ObjectModel.KeyedCollection<Uri, DAISY2SmilDocument>
    {
        protected override Uri GetKeyForItem(DAISY2SmilDocument item)
        {
            return item.Uri;
        }
    }
}
