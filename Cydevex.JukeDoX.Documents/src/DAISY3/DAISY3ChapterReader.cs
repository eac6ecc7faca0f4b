/*
 * Builds a ChapterTree from a DAISY3 package by walking the NCX nav points and filling each
 * chapter with content reached through SMIL time containers and DTBook text. The constructor
 * flattens the nav tree once into navs. Read then recurses over the same nav objects, and each
 * chapter's span ends where the next nav point in that flat order begins. DTBook segments are
 * handed out only once, so the shared dtbooks state changes as Read runs.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cydevex.JukeDoX.Documents.DAISY3
{
    internal class DAISY3ChapterReader
    {
        private readonly DAISY3Package package;
        private readonly DAISY3OPFDocument opf;
        private readonly DAISY3NCXDocument ncx;
        private readonly Dictionary<Uri, DAISY3SmilDocument> smils;
        private readonly Dictionary<Uri, DAISY3DTBookDocument> dtbooks;
        /// <summary>
        /// All nav points in pre-order: for roots A (children A1, A2) and B, this is A, A1, A2, B.
        /// </summary>
        private readonly IList<DAISY3NavPoint> navs;

        public DAISY3ChapterReader(DAISY3Package package)
        {
            this.package = package;
            opf = package.OPF;
            ncx = package.NCX;
            smils = package.Smils;
            dtbooks = package.DTBooks;
            navs = Expand(ncx.RootNavPoints);
        }

        private static IList<DAISY3NavPoint> Expand(DAISY3NavPoint[] rootNavPoints)
        {
            return rootNavPoints
                .SelectMany(n => Expand(n))
                .ToList();
        }

        /// <summary>
        /// Yields the node before its children, recursively, which gives the depth-first pre-order
        /// that GetNext relies on.
        /// </summary>
        private static IEnumerable<DAISY3NavPoint> Expand(DAISY3NavPoint n)
        {
            yield return n;
            foreach (var c in n.Children)
            {
                foreach (var e in Expand(c))
                {
                    yield return e;
                }
            }
        }

        /// <summary>
        /// Each root becomes a level-0 child of a root named from the OPF. Cancellation surfaces as
        /// OperationCanceledException, checked once per nav point.
        /// </summary>
        public ChapterTree Read(CancellationToken token)
        {
            var root = new ChapterTree()
            {
                Name = opf.Name,
            };
            foreach (var np in ncx.RootNavPoints)
            {
                root.Children.Add(CreateChapter(np, 0, token));
            }
            return root;
        }

        private IChapter CreateChapter(DAISY3NavPoint np, int level, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();

            var chapter = new DocumentChapter
            {
                Name = np.LabelText.GetFirstLine().Trim(),
                Level=level,
                HasParagraphs = true,
                Paragraphs = GetParagraphs(np),
                HasTables = false,
                Table = null,
            };
            // Children get level + 1, so a nav point nested two deep has level 2.
            foreach (var c in np.Children)
            {
                chapter.Children.Add(CreateChapter(c, level + 1, token));
            }
            return chapter;
        }

        private Paragraphs GetParagraphs(DAISY3NavPoint np)
        {
            // The end bound is the next nav point in pre-order, which is the first child if there
            // is one, so a parent's paragraphs stop where its first child starts.
            var next = GetNext(np);
            var from = np.ContentSource;
            var to = next?.ContentSource;

            // スマートではないが
            if (to == null)
            {
                // This is the last nav point, or the next one has no ContentSource: take
                // everything from this fragment to the end of its SMIL document.
                var smil = smils[from.ToDocumentUri()];
                var hash = from.Fragment;
                return GetParagraphsFrom(smil, hash);
            }
            else
            {
                var smilStart = from.ToDocumentUri();
                var smilEnd = to.ToDocumentUri();
                // Both bounds are in one SMIL file, so take the time containers between the two
                // fragments.
                if (smilStart == smilEnd)// ファイルが同じ=開始終了eタグ
                {
                    var smil = smils[smilStart];
                    var hashFrom = from.Fragment;
                    var hashTo = to.Fragment;
                    return GetParagraphsBetween(smil, hashFrom, hashTo);
                }
                else//ここに入るとはかなり珍しいはず
                {
                    // The bounds are in different SMIL files: take from the start fragment to the
                    // end of the start file, leaving out the end file's leading part.
                    var smil = smils[smilStart];
                    var hash = from.Fragment;
                    return GetParagraphsFrom(smil, hash);
                }
            }
        }

        private DAISY3NavPoint GetNext(DAISY3NavPoint np)
        {
            // IndexOf uses Equals, which DAISY3NavPoint does not override, so this finds the same
            // instance. The last entry gives null.
            var i = navs.IndexOf(np) + 1;
            if (i >= navs.Count)
            {
                return null;
            }
            return navs[i];
        }

        private Paragraphs GetParagraphsFrom(DAISY3SmilDocument smil, string hash)
        {
            var tc = smil.GetTimeContainersFrom(hash);
            return GetParagraphs(tc);
        }

        private Paragraphs GetParagraphsBetween(DAISY3SmilDocument smil, string hashfrom, string hashto)
        {
            var tc = smil.GetTimeContainersBetween(hashfrom, hashto);
            return GetParagraphs(tc);
        }

        private Paragraphs GetParagraphs(IList<IDAISY3SmilTimeContainer> tc)
        {
            return new Paragraphs(tc
                .SelectMany(i => CreateParagraphs(i))
                .ToList());
        }

        /// <summary>
        /// An image element becomes one Contents holding one image. A text element expands to one
        /// Contents per DTBook paragraph, possibly none. Other media types produce nothing, and
        /// order follows MediaElements.
        /// </summary>
        private IEnumerable<Contents> CreateParagraphs(IDAISY3SmilTimeContainer tc)
        {
            foreach (var m in tc.MediaElements)
            {
                if (m is DAISY3Image)
                {
                    var p = new Contents();
                    var image = m as DAISY3Image;
                    p.AppendImage(GetImage(image));
                    yield return p;
                }
                else if (m is DAISY3Text)
                {
                    foreach (var textParagraph in CreateTextParagraph(m as DAISY3Text))
                    {
                        yield return textParagraph;
                    }
                }
            }
        }

        private IEnumerable<Contents> CreateTextParagraph(DAISY3Text text)
        {
            // Throws KeyNotFoundException if no DTBook is loaded under this document URI. The
            // fragment picks the id segment, which is returned only on its first request.
            var uri = text.Source.ToDocumentUri();
            var document = dtbooks[uri];
            var hash = text.Source.Fragment;
            return document.GetText(hash)
                .Select(p => CreateTextContents(p));
        }

        private Contents CreateTextContents(DAISY3ContentParagraph p)
        {
            return new Contents(p.Select(t => new Content(t.ToString())).ToList());
        }

        private Uri GetImage(DAISY3Image image)
        {
            return package.GetImage(image.Source);
        }
    }
}
