/*
 * Enumerates the metadata property kinds a document can carry, grouped by prefix into core, Dc,
 * Ds, Epub, file, Ncc, Opf and PDF entries, plus a plain title.
 */
namespace Cydevex.JukeDoX.Documents.MetaData
{
    public enum PropertyType
    {
        /// <summary>
        /// Unknown is pinned to zero, so a default or uninitialized PropertyType reads as unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Each later member takes the previous value plus one, so adding or moving a member
        /// renumbers every member after it, and values stored as integers would then map to
        /// different kinds.
        /// </summary>
        CorePropertyCategory,
        CorePropertyContentStatus,
        CorePropertyKeywords,
        CorePropertyLastModifiedBy,
        CorePropertyLastPrinted,
        CorePropertyRevision,
        CorePropertyVersion,

        DcContributor,
        DcCoverage,
        DcCreator,
        DcDescription,
        DcFormat,
        DcIdentifier,
        DcLanguage,
        DcPublisher,
        DcRelation,
        DcRights,
        DcSource,
        DcSubject,
        DcTermsCreated,
        DcTermsMpdified,
        DcTitle,
        DcType,
        DsDate,

        EpubOption,

        FileCreateTime,
        FileLastModifiedTime,
        FileName,
        FileOwner,

        NccCharset,
        NccDepth,
        NccFiles,
        NccFootnotes,
        NccGenerator,
        NccKByteSize,
        NccMaxPageNormal,
        NccMultimediaType,
        NccNarrator,
        NccPageFront,
        NccPageNormal,
        NccPageSpecial,
        NccProdNotes,
        NccProducedDate,
        NccProducer,
        NccRevision,
        NccRevisionDate,
        NccSetInfo,
        NccSidebars,
        NccSourceDate,
        NccSourceEdition,
        NccSourcePublisher,
        NccSourceRights,
        NccSourceTitle,
        NccTocItems,
        NccTotalTime,

        OpfAudioFormat,
        OpfMultimediaContent,
        OpfMultimediaType,
        OpfNarrator,
        OpfProducedDate,
        OpfProducer,
        OpfRevision,
        OpfRevisionDate,
        OpfRevisionDescription,
        OpfSourceDate,
        OpfSourceEdition,
        OpfSourcePublisher,
        OpfSourceRights,
        OpfSourceTitle,
        OpfTotalTime,

        PdfInfo,

        Title
    }
}
