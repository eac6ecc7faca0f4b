/*
 * Lists the Style elements directly under the main part's style definitions. Neither the
 * definitions part nor its Styles is null-checked, so both must exist.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Collections.Generic;

namespace Cydevex.JukeDoX.Documents.Word
{
    internal static class MainDocumentPartExtension
    {
        public static IEnumerable<Style> GetStyles(this MainDocumentPart mdp) =>
            mdp.StyleDefinitionsPart.Styles.Elements<Style>();
    }
}
