/*
 * Parses a DAISY 2 SMIL file into its title and a flat array of playback items, one for each par
 * element found anywhere under the first seq in the body, in document order. Each item holds the
 * par and text ids, the text source, and every audio clip and image below the par. Sources are
 * resolved against the SMIL's own URI, and clip times become TimeSpan values. Element names are
 * looked up in the root's default namespace and attributes in no namespace. IsMatch lets a caller
 * find the item a fragment id refers to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cydevex.JukeDoX.Documents.EBook;
using System.Xml.Linq;

namespace Cydevex.JukeDoX.Documents.DAISY2
{

    internal class DAISY2SmilDocument
    {
        const string seq = "seq";
        const string par = "par";
        const string text = "text";
        const string audio = "audio";
        const string img = "img";
        const string a = "a";

        private readonly XDocument xml;
        private readonly XNamespace nameSpace;

        public DAISY2SmilDocument(string source, Uri uri)
        {
            this.Uri = uri;
            this.xml = XDocument.Parse(source);
            this.nameSpace = xml.Root.GetDefaultNamespace();

            var metaName = nameSpace.GetName("meta");
            // The title comes from the first meta with name="title" under head. A missing head or
            // meta leaves Name null.
            var meta = xml.Root.Element(nameSpace.GetName("head"))?.Elements(metaName).FirstOrDefault(m => m.GetAttributeValue(XNamespace.None.GetName("name")) == "title");
            Name = GetName(meta);
            var bodyName = nameSpace.GetName("body");
            var body = xml.Root.Element(bodyName);
            // The body and its seq are required. If either is missing, GetSequense or ParseSeq
            // dereferences null and the constructor throws NullReferenceException.
            this.Sequense = GetSequense(body);
        }

        private string GetName(XElement metaElem)
        {
            if (metaElem == null) return null;

            return metaElem.GetAttributeValue(XNamespace.None.GetName("content"));
        }

        private DAISY2SmilElement[] GetSequense(XElement bodyElem)
        {

            var seqElement = bodyElem.Element(nameSpace.GetName(seq));
            // ToArray runs the lazy ParseSeq once here, so every par is parsed during
            // construction.
            return ParseSeq(seqElement).ToArray();
        }

        public string Name { get; }

        public Uri Uri { get; }

        public DAISY2SmilElement[] Sequense { get; }


        private IEnumerable<DAISY2SmilElement> ParseSeq(XElement seqElement)
        {
            var parN = nameSpace.GetName(par);
            // Descendants flattens pars inside nested seq elements into one list. A par nested in
            // another par also yields an item of its own.
            foreach (var p in seqElement.Descendants(parN))
            {
                yield return ParsePar(p);
            }
        }

        /// <summary>
        /// Only the first direct text child is used, while audio and img elements are collected at
        /// any depth below the par.
        /// </summary>
        private DAISY2SmilElement ParsePar(XElement parElement)
        {
            var textN = nameSpace.GetName(text);
            var textE = parElement.Element(textN);
            var audioN = nameSpace.GetName(audio);
            var audioE = parElement.Descendants(audioN);
            var imgN = nameSpace.GetName(img);
            var imgE = parElement.Descendants(imgN);
            return new DAISY2SmilElement()
            {
                ParId = GetId(parElement),
                TextId = GetId(textE),
                Text = GetTextSource(textE),
                Audio = audioE.Select(a => GetAudio(a)).ToArray(),
                Image = imgE.Select(i => GetImageSource(i)).ToArray()
            };
        }

        /// <summary>
        /// A text element without src gives a null Text, and GetXHtmlUris in the package skips such
        /// items.
        /// </summary>
        private Uri GetTextSource(XElement texte)
        {
            if (texte == null) return null;
            var srcA = texte.Attribute(XNamespace.None.GetName("src"));
            if (srcA != null)
            {
                return UriExtension.Combine(this.Uri, srcA.Value);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A missing src gives a null Source and missing clip attributes give zero, so a zero
        /// ClipEnd cannot be told apart from an absent one.
        /// </summary>
        private DAISY2Audio GetAudio(XElement audioe)
        {
            var src = GetAudioSource(audioe);
            var begin = GetAudioClipBegin(audioe);
            var end = GetAudioClipEnd(audioe);
            return new DAISY2Audio()
            {
                Source = src,
                ClipBegin = begin,
                ClipEnd = end
            };
        }

        private Uri GetAudioSource(XElement audioe)
        {
            if (audioe == null) return null;
            var srcA = audioe.Attribute(XNamespace.None.GetName("src"));
            if (srcA != null)
            {
                return UriExtension.Combine(this.Uri, srcA.Value);
            }
            else
            {
                return null;
            }
        }

        private TimeSpan GetAudioClipBegin(XElement audioe)
        {
            if (audioe == null) return new TimeSpan();

            var begin = audioe.Attribute(XNamespace.None.GetName("clip-begin"));
            if (begin != null)
            {
                return Daisy2TimeCodeParser.GetDaisy2TimeSpan(begin.Value);
            }
            else
            {
                return new TimeSpan();
            }
        }


        private TimeSpan GetAudioClipEnd(XElement audioe)
        {
            if (audioe == null) return new TimeSpan();

            var end = audioe.Attribute(XNamespace.None.GetName("clip-end"));
            if (end != null)
            {
                return Daisy2TimeCodeParser.GetDaisy2TimeSpan(end.Value);
            }
            else
            {
                return new TimeSpan();
            }
        }

        static class Daisy2TimeCodeParser
        {

            static readonly long sCoef = TimeSpan.TicksPerSecond;
            /// <summary>
            /// For example, npt=1.5s loses its prefix and every letter s, leaving 1.5, which gives
            /// 15,000,000 ticks, or one and a half seconds. The cast truncates toward zero,
            /// dropping parts of a tick.
            /// </summary>
            public static TimeSpan GetDaisy2TimeSpan(string timeCode)
            {
                // Null, empty or blank codes give zero instead of a parse error.
                if (string.IsNullOrWhiteSpace(timeCode)) return new TimeSpan();
                var sb = new System.Text.StringBuilder(timeCode);
                sb.Replace("npt=", "");
                sb.Replace("s", "");
                // Parses with the invariant culture and throws FormatException on any other text.
                var seconds = double.Parse(sb.ToString(), System.Globalization.CultureInfo.InvariantCulture);
                var ticks = (long)(seconds * sCoef);
                return new TimeSpan(ticks);
            }
        }

        private Uri GetImageSource(XElement imge)
        {
            if (imge == null) return null;
            var srcA = imge.Attribute(XNamespace.None.GetName("src"));
            if (srcA != null)
            {
                return UriExtension.Combine(this.Uri, srcA.Value);
            }
            else
            {
                return null;
            }
        }

        private string GetId(XElement elem)
        {
            if (elem == null) return null;
            return elem.Attribute(XNamespace.None.GetName("id"))?.Value;
        }
    }

    internal class DAISY2SmilElement
    {
        public string ParId { get; set; }
        public string TextId { get; set; }
        public Uri Text { get; set; }
        public DAISY2Audio[] Audio { get; set; }
        public Uri[] Image { get; set; }

        /// <summary>
        /// TrimStart removes leading '#' before Trim removes spaces. So "#p12 " matches id p12, but
        /// " #p12" keeps its '#' and matches nothing. A null hash throws.
        /// </summary>
        public bool IsMatch(string hash)
        {
            var s = hash.TrimStart('#');
            s=s.Trim();
            return this.ParId==s || this.TextId==s;
        }

    }

    internal class DAISY2Audio
    {
        public Uri Source { get; set; }

        public TimeSpan ClipBegin { get; set; }

        public TimeSpan ClipEnd { get; set; }
    }


}
