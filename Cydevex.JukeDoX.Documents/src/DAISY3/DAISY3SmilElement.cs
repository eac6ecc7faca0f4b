/*
 * Typed wrappers for the nodes of a SMIL body: body, seq and par act as time containers, while
 * text, audio and image are media leaves. Each container builds its children through
 * DAISY3SmilElementFactory inside its constructor. Creating the body element therefore builds the
 * whole tree eagerly, and its arrays stay fixed afterwards. The child marker interfaces record
 * where each type may sit in the tree.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal static class IDAISY3SmilTimeContainerExtension
    {
        /// <summary>
        /// Looks only at the container's direct media children and returns the first text item in
        /// document order, or null if there is none. Text inside nested child containers is not
        /// considered.
        /// </summary>
        public static DAISY3Text GetFirstText(this IDAISY3SmilTimeContainer tc)
        {
            return tc.MediaElements.OfType<DAISY3Text>().FirstOrDefault();
        }
    }

    /// <summary>
    /// Root of the tree. Its children come from CreateBodyChildren rather than the seq or par
    /// variants, so the factory decides which element kinds the body accepts.
    /// </summary>
    internal class DAISY3SmilBodyElement : IDAISY3SmilElement, IDAISY3SmilTimeContainer
    {
        public DAISY3SmilBodyElement(XElement e, Uri smilUri)
        {
            this.Element = e;
            this.SmilUri = smilUri;
            this.ID = DAISY3SmilElementFactory.GetId(e);
            this.Children = DAISY3SmilElementFactory.CreateBodyChildren(e, this.SmilUri);
            // SubTimeContainers and MediaElements are filtered views of Children in the same
            // order, and all three arrays share the same element instances.
            this.SubTimeContainers = this.Children.OfType<IDAISY3SmilTimeContainer>().ToArray();
            this.MediaElements = this.Children.OfType<IDAISY3SmilMedia>().ToArray();
        }

        public XElement Element { get; }
        public Uri SmilUri { get; }
        public string ID { get; }

        public IDAISY3SmilElement[] Children { get; }
        public IDAISY3SmilTimeContainer[] SubTimeContainers { get; }
        public IDAISY3SmilMedia[] MediaElements { get; }
    }

    /// <summary>
    /// Carries the body, seq and par child markers, so a seq may nest inside any container.
    /// </summary>
    internal class DAISY3SmilSeqElement : IDAISY3SmilElement, IDAISY3SmilTimeContainer, IDAISY3SmilBodyChild, IDAISY3SmilSeqChild, IDAISY3SmilParChild
    {
        public DAISY3SmilSeqElement(XElement e, Uri smilUri)
        {
            this.Element = e;
            this.SmilUri = smilUri;
            this.ID = DAISY3SmilElementFactory.GetId(e);
            this.Children = DAISY3SmilElementFactory.CreateSeqChildren(e, this.SmilUri);
            this.SubTimeContainers = this.Children.OfType<IDAISY3SmilTimeContainer>().ToArray();
            this.MediaElements = this.Children.OfType<IDAISY3SmilMedia>().ToArray();
        }

        public XElement Element { get; }
        public Uri SmilUri { get; }
        public string ID { get; }

        public IDAISY3SmilElement[] Children { get; }
        public IDAISY3SmilTimeContainer[] SubTimeContainers { get; }
        public IDAISY3SmilMedia[] MediaElements { get; }
    }

    /// <summary>
    /// Lacks IDAISY3SmilParChild, so by the marker interfaces a par may sit in the body or in a seq
    /// but not inside another par.
    /// </summary>
    internal class DAISY3SmilParElement : IDAISY3SmilElement, IDAISY3SmilTimeContainer, IDAISY3SmilBodyChild, IDAISY3SmilSeqChild
    {
        public DAISY3SmilParElement(XElement e, Uri smilUri)
        {
            this.Element = e;
            this.SmilUri = smilUri;
            this.ID = DAISY3SmilElementFactory.GetId(e);
            this.Children = DAISY3SmilElementFactory.CreateParChildren(e, this.SmilUri);
            this.SubTimeContainers = this.Children.OfType<IDAISY3SmilTimeContainer>().ToArray();
            this.MediaElements = this.Children.OfType<IDAISY3SmilMedia>().ToArray();
        }

        public XElement Element { get; }
        public Uri SmilUri { get; }
        public string ID { get; }

        public IDAISY3SmilElement[] Children { get; }
        public IDAISY3SmilTimeContainer[] SubTimeContainers { get; }
        public IDAISY3SmilMedia[] MediaElements { get; }
    }

    /// <summary>
    /// Media leaves keep only the SMIL URI and the source URI produced by the factory; neither the
    /// XElement nor an ID is retained.
    /// </summary>
    internal class DAISY3Text : IDAISY3SmilElement, IDAISY3SmilMedia, IDAISY3SmilBodyChild, IDAISY3SmilSeqChild, IDAISY3SmilParChild
    {
        public DAISY3Text(XElement e, Uri smilUri)
        {
            this.SmilUri = smilUri;
            this.Source = DAISY3SmilElementFactory.GetTextSource(e, this.SmilUri);
        }

        public Uri SmilUri { get; }

        public Uri Source { get; }
    }

    internal class DAISY3Audio : IDAISY3SmilElement, IDAISY3SmilMedia, IDAISY3SmilBodyChild, IDAISY3SmilSeqChild, IDAISY3SmilParChild
    {
        public DAISY3Audio(XElement e, Uri smilUri)
        {
            this.SmilUri = smilUri;
            this.Source = DAISY3SmilElementFactory.GetAudioSource(e, this.SmilUri);
            // The factory reads the clip bounds from the element's attributes as TimeSpan values.
            this.ClipBegin = DAISY3SmilElementFactory.GetAudioClipBegin(e);
            this.ClipEnd = DAISY3SmilElementFactory.GetAudioClipEnd(e);
        }

        public Uri SmilUri { get; }

        public Uri Source { get; }

        public TimeSpan ClipBegin { get; }

        public TimeSpan ClipEnd { get; }
    }

    internal class DAISY3Image : IDAISY3SmilElement, IDAISY3SmilMedia, IDAISY3SmilBodyChild, IDAISY3SmilSeqChild, IDAISY3SmilParChild
    {
        public DAISY3Image(XElement e, Uri smilUri)
        {
            this.SmilUri = smilUri;
            this.Source = DAISY3SmilElementFactory.GetImageSource(e, this.SmilUri);
        }

        public Uri SmilUri { get; }

        public Uri Source { get; }
    }
}
