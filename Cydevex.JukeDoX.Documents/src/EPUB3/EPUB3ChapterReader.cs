/*
 * Builds a chapter tree for an EPUB3 package, with one top-level chapter for each spine entry, in
 * spine order. Each spine entry is resolved to its manifest item and then to its content document.
 * A document that no navigation entry points at becomes one flat chapter holding all its text. A
 * document that is referenced is split into nested chapters that follow the navigation entries
 * reaching it. Those entries are flattened in pre-order, and each one takes the document's
 * sections from its own fragment id up to the next entry's id, so the order of that list decides
 * where each chapter's text ends.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cydevex.JukeDoX.Documents.EPUB3
{
    internal class EPUB3ChapterReader
    {
        /// <summary>
        /// Working tree node for one navigation entry inside one content document. Every creation
        /// site sets Children to a non-null list, and the traversals below enumerate it directly.
        /// </summary>
        class ChapterSource
        {
            public string Name { get; set; }
            public int Level { get; set; }
            public EPUB3XHtmlDocument Content { get; set; }
            public Uri Uri { get; set; }
            public string Hash { get; set; }
            public List<ChapterSource> Children { get; set; }

            /// <summary>
            /// Pre-order, depth-first: the node itself comes first, then each child subtree in list
            /// order. GetNext uses this order to find where a chapter's text stops.
            /// </summary>
            public IEnumerable<ChapterSource> GetSelfAndDescendants()
            {
                yield return this;
                foreach (var e in Children.SelectMany(c => c.GetSelfAndDescendants()))
                {
                    yield return e;
                }
            }

            public IEnumerable<ChapterSource> GetDescendants()
            {
                foreach (var e in Children.SelectMany(c => c.GetSelfAndDescendants()))
                {
                    yield return e;
                }
            }
        }

        private readonly EPUB3Package package;
        private readonly EPUB3OpfDocument opf;
        private readonly EPUB3NavigationDocument ncx;
        private readonly IList<EPUB3Navigation> nav;
        /// <summary>
        /// Manifest items in spine order, resolved once at construction.
        /// </summary>
        private readonly List<EPUB3ManifestItem> spineManifests;

        public EPUB3ChapterReader(EPUB3Package value)
        {
            package = value;
            opf = package.Opf;
            ncx = package.Navigation;
            nav = ncx.Navigation;
            spineManifests = GetSpineManifests(opf).ToList();
        }

        private static IEnumerable<EPUB3ManifestItem> GetSpineManifests(EPUB3OpfDocument opf)
        {
            // Each spine idref is matched to the first manifest item with an equal ID. First
            // throws InvalidOperationException when no item matches, and the ToList in the
            // constructor forces this, so an idref with no matching manifest item fails
            // construction.
            return opf.Spine.Select(s => opf.Manifest.First(m => m.ID == s.IdRef));
        }

        public ChapterTree Read(CancellationToken token)
        {
            ChapterTree result = new ChapterTree()
            {
                Name = opf.Name
            };

            foreach (var mani in spineManifests)
            {
                // Cancellation is checked once per spine document, before that document is turned
                // into a chapter.
                token.ThrowIfCancellationRequested();

                IChapter chap = CreateChapter(mani);
                result.Children.Add(chap);
            }

            return result;
        }

        private IChapter CreateChapter(EPUB3ManifestItem mani)
        {
            var docUri = mani.Ref;

            // GetAllNavPoints covers the whole navigation, so an entry at any depth that points at
            // the document selects the navigation-based split.
            if (!nav.GetAllNavPoints().Any(n => n.IsPointing(docUri)))
            {
                return CreateChapter(package.ContentDocuments[docUri]);
            }
            return CreateChapter(package.ContentDocuments[docUri], nav);
        }

        private IChapter CreateChapter(EPUB3XHtmlDocument content)
        {
            // Without navigation, the chapter sits at level 0 and takes every section in document
            // order through GetContent(), which does not mark sections as used.
            return new DocumentChapter()
            {
                Name = content.Name.GetFirstLine().Trim(),
                Level = 0,
                HasParagraphs = true,
                Paragraphs = CreateParagraphs(content.GetContent().ToArray()),
                HasTables = false,
                Table = null
            };
        }

        private IChapter CreateChapter(EPUB3XHtmlDocument content, IList<EPUB3Navigation> navs)
        {
            var root = CreateChapterSource(content, navs);
            // The flat pre-order list is shared by the root and all its descendants, so each node
            // can look up the entry that follows it.
            var all = root.GetSelfAndDescendants().ToList();
            var result = new DocumentChapter()
            {
                Name = root.Name.GetFirstLine().Trim(),
                Level = root.Level,
                HasParagraphs = true,
                Paragraphs = GetParagraphs(root, all),
                HasTables = false,
                Table = null
            };

            foreach (var el in root.Children)
            {
                var ch = CreateChapterR(el, all);
                result.Children.Add(ch);
            }

            // A root whose paragraphs print as blank text and that has exactly one child is
            // replaced by that child, which drops an empty nesting level. For example, a synthetic
            // root with Hash null, whose only entry starts at the document's first id, takes no
            // sections, because TakeWhile stops at once.
            if (result.Children.Count == 1 && string.IsNullOrWhiteSpace(result.Paragraphs.ToString()))
            {
                return result.Children[0];
            }
            else
            {
                return result;
            }
        }

        private ChapterSource CreateChapterSource(EPUB3XHtmlDocument content, IList<EPUB3Navigation> targets)
        {
            // If a single top-level entry points at this document (Uri equality leaves the
            // fragment out) it becomes the root at level 0; otherwise a synthetic root named from
            // the title holds the matching entries at level 1 and below.
            if (targets.Count(t => t.Ref == content.Uri) == 1)
            {
                var target = targets.First(f => f.Ref == content.Uri);
                return CreateChapterSourceR(content, target, 0);
            }
            else
            {
                // Because Hash is null here, the synthetic root's text starts at the first section
                // of the document.
                var root = new ChapterSource()
                {
                    Name = content.Name,
                    Level = 0,
                    Uri = content.Uri,
                    Hash = null,
                    Content = content,
                    Children = CreateChapterSourceR(content, targets, 1).ToList()
                };
                return root;
            }
        }

        private IEnumerable<ChapterSource> CreateChapterSourceR(EPUB3XHtmlDocument content, IList<EPUB3Navigation> targets, int level)
        {
            // An entry that neither points at the document nor has a descendant that does is
            // dropped, so navigation for other documents never enters this tree.
            foreach (var c in targets)
            {
                if (c.IsPointing(content.Uri))
                {
                    yield return CreateChapterSourceR(content, c, level);
                }
                else if (c.GetDescendants().Any(n => n.IsPointing(content.Uri)))
                {
                    // An entry that only leads to the document is left out itself, but its
                    // matching descendants are still placed one level deeper, as if they sat under
                    // it.
                    foreach (var d in CreateChapterSourceR(content, c.Children, level + 1))
                    {
                        yield return d;
                    }
                }
            }
        }

        private ChapterSource CreateChapterSourceR(EPUB3XHtmlDocument content, EPUB3Navigation item, int level)
        {
            // Hash is the unescaped fragment of the entry's reference, so "#ch%201" gives "#ch 1".
            // A reference without a fragment gives an empty string, which GetContentsBetween
            // treats as no bound. Only children that reach this document are kept.
            var result = new ChapterSource()
            {
                Name = item.Label,
                Level = level,
                Content = content,
                Uri = item.Ref,
                Hash = Uri.UnescapeDataString(item.Ref.Fragment),
                Children = CreateChapterSourceR(content, item.Children, level + 1).ToList()
            };
            return result;
        }


        private IChapter CreateChapterR(ChapterSource cs, List<ChapterSource> csList)
        {
            var result = new DocumentChapter()
            {
                Name = cs.Name.GetFirstLine().Trim(),
                Level = cs.Level,
                HasParagraphs = true,
                Paragraphs = GetParagraphs(cs, csList),
                HasTables = false,
                Table = null
            };

            foreach (var c in cs.Children)
            {
                var ch = CreateChapterR(c, csList);
                result.Children.Add(ch);
            }
            return result;
        }

        private Paragraphs GetParagraphs(ChapterSource cs, List<ChapterSource> csList)
        {
            var content = cs.Content;
            var hashFrom = cs.Hash;
            // The next entry in pre-order marks where this entry's text stops, and the last entry
            // runs to the end of the document. For example, an entry a with a child b gives a the
            // sections from id a up to b, and gives b the rest.
            var hashTo = GetNext(csList, cs)?.Hash;
            // ToArray enumerates at once, so sections are marked used as they are handed out; a
            // section claimed by an earlier chapter comes back empty for a later one.
            return CreateParagraphs(content.GetContentsBetween(hashFrom, hashTo).ToArray());
        }


        private Paragraphs CreateParagraphs(params EPUB3ContentBlock[] blocks)
        {
            // Each block is flattened into its paragraphs, with one Contents per paragraph, and
            // all blocks are concatenated in order.
            return new Paragraphs(blocks.SelectMany(c => CreateParagraph(c)).ToList());
        }

        private IEnumerable<Contents> CreateParagraph(EPUB3ContentBlock block)
        {
            return block.Select(b => CreateContents(b));
        }

        private Contents CreateContents(EPUB3ContentParagraph b)
        {
            var result = new Contents();
            // Strings become text, URIs are passed to package.GetImage and added as images, and
            // items of any other type, null included, are skipped.
            foreach (var t in b)
            {
                if (t is string)
                {
                    var text = t as string;
                    result.AppendText(text);
                }
                else if (t is Uri)
                {
                    var uri = t as Uri;
                    var image = package.GetImage(uri);
                    result.AppendImage(image);
                }
            }
            return result;
        }

        private static ChapterSource GetNext(IList<ChapterSource> self, ChapterSource e)
        {
            // IndexOf uses reference equality because ChapterSource does not override Equals. An
            // entry missing from the list throws ArgumentException, and the last entry yields
            // null.
            int i = self.IndexOf(e);
            if (i == -1)
                throw new ArgumentException();

            int next = i + 1;
            if (next >= self.Count)
                return null;

            return self[next];
        }

    }
}
