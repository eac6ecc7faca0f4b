/*
 * Builds a chapter tree from an EPUB 2 package. Each spine entry, in spine order, becomes one
 * top-level chapter. Where NCX nav points target that document, its chapter is split into
 * sub-chapters that follow the nav hierarchy. The constructor caches the OPF, the NCX root nav
 * points and the spine's manifest items, and Read then walks them. For a targeted document, the
 * nav points are first copied into a private ChapterSource tree and flattened in preorder. Each
 * node's text is the slice of the document from its own fragment id up to the fragment id of the
 * next node in that order.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using Cydevex.JukeDoX.Documents.EPUB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cydevex.JukeDoX.Documents.EPUB2
{
	internal class EPUB2ChapterReader
	{
		readonly EPUB2Package package;
		readonly EPUB2OpfDocument opf;
		readonly EPUB2NcxDocument ncx;
		readonly EPUB2NavPoint[] nav;
		readonly List<EPUB2ManifestItem> spineManifests;

		public EPUB2ChapterReader(EPUB2Package value)
		{
			package = value;
			opf = package.Opf;
			ncx = package.Ncx;
			nav = ncx.RootNavPoints;
			spineManifests = GetSpineManifests(opf).ToList();
		}

		private static IEnumerable<EPUB2ManifestItem> GetSpineManifests(EPUB2OpfDocument opf)
		{
			// Each spine itemref resolves to the first manifest item with the same ID. First
			// throws when none matches, so a dangling idref fails the constructor. Linear is not
			// checked, so non-linear items become chapters too.
			return opf.Spine.Select(s => opf.Manifest.First(m => m.ID == s.IdRef));
		}

		public ChapterTree Read(CancellationToken token)
		{
			ChapterTree tree = new ChapterTree() { Name = opf.Name };
			foreach (EPUB2ManifestItem mani in spineManifests)
			{
				// Checked once per spine document, so cancellation takes effect between documents.
				token.ThrowIfCancellationRequested();
				IChapter chapter = CreateChapter(mani);
				tree.Children.Add(chapter);
			}
			return tree;
		}
		private IChapter CreateChapter(EPUB2ManifestItem mani)
		{
			Uri docUri = mani.Ref;
			// Nav points at every depth are searched. Uri equality ignores the fragment, so a
			// point at a #id inside the document counts.
			bool isPointed = nav.GetAllNavPoints().Any(n => n.IsPointing(docUri));
			if (!isPointed)
			{
				// No nav point targets this document, so the whole document becomes one level-0
				// chapter.
				return CreateChapter(package.ContentDocuments[docUri]);
			}
			return CreateChapter(package.ContentDocuments[docUri], nav);
		}

		private IChapter CreateChapter(IEPUB2ContentDocument content)
		{
			DocumentChapter chapter = new DocumentChapter()
			{
				Name = content.Name.GetFirstLine().Trim(),
				Level = 0,
				HasParagraphs = true,
				Paragraphs = CreateParagraphs(content.GetContent().ToArray()),
				HasTables = false,
				Table = null
			};
			return chapter;
		}

		private IChapter CreateChapter(IEPUB2ContentDocument content, EPUB2NavPoint[] navs)
		{
			var cs = CreateChapterSource(content, navs);
			var csList = cs.GetSelfAndDescendants().ToList();
			DocumentChapter chapter = new DocumentChapter()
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
				var child = CreateChapterR(c, csList);
				chapter.Children.Add(child);
			}
			// A wrapper root with a single child and blank text of its own is dropped, and the
			// child stands in its place.
			if (chapter.Children.Count == 1 && string.IsNullOrWhiteSpace(chapter.Paragraphs.ToString()))
			{
				return chapter.Children[0];
			}
			return chapter;
		}

		private ChapterSource CreateChapterSource(IEPUB2ContentDocument content, EPUB2NavPoint[] targets)
		{
			// The only top-level nav point naming this document (Uri equality leaves the fragment
			// out) becomes the root; otherwise a level-0 root named after the document gathers the
			// matching nav points found at any depth.
			if (targets.Count(t => t.ContentSource == content.Uri) == 1)
			{
				var e = targets.First(f => f.ContentSource == content.Uri);
				return CreateChapterSourceR(content, e, 0);
			}
			else
			{
				return new ChapterSource
				{
					Name = content.Name,
					Level = 0,
					Uri = content.Uri,
					Hash = null,
					Content = content,
					Children = CreateChapterSourceR(content, targets, 1).ToList()
				};
			}
		}
		/// <summary>
		/// Keeps only nav points that target this document or have a descendant that does. An
		/// untargeted ancestor is skipped, and its matching descendants are lifted into its place
		/// while still counting one level deeper. Example: A (another file) containing B (this
		/// file), entered at level 1, yields B at level 2.
		/// </summary>
		private IEnumerable<ChapterSource> CreateChapterSourceR(IEPUB2ContentDocument content, EPUB2NavPoint[] targets, int level)
		{
			foreach (var t in targets)
			{
				if (t.IsPointing(content.Uri))
				{
					yield return CreateChapterSourceR(content, t, level);
				}
				else if (t.GetDescendants().Any(n => n.IsPointing(content.Uri)))
				{
					foreach (var c in CreateChapterSourceR(content, t.Children, level + 1))
					{
						yield return c;
					}
				}
			}
		}
		private ChapterSource CreateChapterSourceR(IEPUB2ContentDocument content, EPUB2NavPoint item, int level)
		{
			// Uri.Fragment keeps its leading # and is empty when there is no fragment.
			// EPUB2DtBookDocument trims the # and treats a blank id as no bound.
			return new ChapterSource
			{
				Name = item.LabelText,
				Level = level,
				Content = content,
				Uri = item.ContentSource,
				Hash = Uri.UnescapeDataString(item.ContentSource.Fragment),
				Children = CreateChapterSourceR(content, item.Children, level + 1).ToList()
			};
		}

		private IChapter CreateChapterR(ChapterSource cs, List<ChapterSource> csList)
		{
			DocumentChapter chapter = new DocumentChapter()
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
				var child = CreateChapterR(c, csList);
				chapter.Children.Add(child);
			}
			return chapter;
		}

		/// <summary>
		/// Text runs from this node's hash to the next preorder node's hash, or to the end of the
		/// document for the last node. Example: [root(null), A(#a), B(#b)] gives root start..a, A
		/// a..b and B b..end.
		/// </summary>
		private Paragraphs GetParagraphs(ChapterSource cs, List<ChapterSource> csList)
		{
			var content = cs.Content;
			var hashP = cs.Hash;
			var next = GetNext(csList, cs);
			var hashN = next?.Hash;
			return CreateParagraphs(content.GetContentsBetween(hashP, hashN).ToArray());
		}

		private Paragraphs CreateParagraphs(params EPUB2ContentBlock[] blocks)
		{
			return new Paragraphs(blocks.SelectMany(c => CreateParagraph(c)).ToList());
		}
		private IEnumerable<Contents> CreateParagraph(EPUB2ContentBlock block)
		{
			return block.Select(b => CreateContents(b));
		}
		/// <summary>
		/// Strings become text, Uris become images fetched from the package, and items of any other
		/// type are dropped.
		/// </summary>
		private Contents CreateContents(EPUB2ContentParagraph b)
		{
			Contents c = new Contents();
			foreach (object item in b)
			{
				if (item is string)
				{
					string text = (item as string);
					c.AppendText(text);
				}
				else if (item is Uri)
				{
					var u = item as Uri;
					var p = package.GetImage(u);
					c.AppendImage(p);
				}
			}
			return c;
		}

		private static ChapterSource GetNext(IList<ChapterSource> self, ChapterSource e)
		{
			// IndexOf matches by reference, because ChapterSource does not override Equals.
			int i = self.IndexOf(e);
			if (i == -1)
			{
				throw new ArgumentException();
			}
			int iNext = i + 1;
			if (iNext >= self.Count)
			{
				return null;
			}
			else
			{
				return self[iNext];
			}
		}

		private class ChapterSource
		{
			public string Name { get; set; }
			public int Level { get; set; }
			public IEPUB2ContentDocument Content { get; set; }
			public List<ChapterSource> Children { get; set; }
			public Uri Uri { get; set; }
			public string Hash { get; set; }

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
	}
}
