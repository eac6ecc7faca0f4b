/*
 * Turns a set of ruby readings into voice dictionary entries and returns the list of entries it
 * saved.
 */
using System.Collections.Generic;
using Cydevex.JukeDoX.Documents.Ruby;
using Cydevex.Voices.Dictionary;

namespace Cydevex.JukeDoX.Documents
{
    public interface IAutoRubySaver
    {
        IList<VoiceDictionaryEntry> TrySave(IEnumerable<RubyInfo> rubies);
    }
}
