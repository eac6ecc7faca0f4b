/*
 * Stores DTBook segments keyed by Id; adding a duplicate id throws ArgumentException.
 */
using System.Collections.ObjectModel;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DTBookTextCollection : KeyedCollection<string, DTBookText>
    {
        protected override string GetKeyForItem(DTBookText item)
        {
            return item.Id;
        }
    }
}
