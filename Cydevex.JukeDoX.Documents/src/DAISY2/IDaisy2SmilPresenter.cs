/*
 * Contract for objects that list the SMIL references they point to.
 */
using System;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    internal interface IDaisy2SmilPresenter
    {
        IEnumerable<Uri> GetSmilRefs();
    }
}
