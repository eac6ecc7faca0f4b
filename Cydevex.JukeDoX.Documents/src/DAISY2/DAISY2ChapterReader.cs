/*
 * Builds a chapter tree for a DAISY 2 book from its NCC navigation list and the SMIL and XHTML
 * documents held by a DAISY2Package. Each navigation entry becomes one chapter. Its paragraphs
 * come from the SMIL elements that start at the entry's own reference and run up to the next
 * entry's reference, or to the end of the SMIL file when the next entry is in another file or
 * there is none. Each selected SMIL element yields text paragraphs read from the XHTML it points
 * at, then one image paragraph per image it lists. The navigation array is read once in the
 * constructor and is shared by every lookup of the following entry.
 */
using Cydevex.JukeDoX.Documents.Chapter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Cydevex.JukeDoX.Documents.DAISY2
{
    /// <summary>
    /// DAISY2パッケージから目次(NCC.html)と本文(SMIL/XHTML)を読む。
    /// </summary>
    class DAISY2ChapterReader
    {
        public DAISY2ChapterReader(DAISY2Package package)
        {
            this.package = package;
            // Navigation entries are kept as an array so that GetNext can find the following entry
            // by index.
            this.navs = package.NCC.GetNavigation().ToArray();
        }

        public ChapterTree Read(CancellationToken token)
        {
            var tree = new ChapterTree
            {
                Name = package.NCC.Name
            };

            foreach (var navi in navs)
            {
                // Cancellation is checked once per navigation entry, before that entry's
                // paragraphs are read.
                token.ThrowIfCancellationRequested();

                // Only the first line of the navigation text becomes the chapter name, and the
                // chapter is always marked as holding paragraphs and no table.
                var chapter = new DocumentChapter
                {
                    Name = navi.Text.GetFirstLine().Trim(),
                    Level = navi.Level,
                    HasParagraphs = true,
                    Paragraphs = GetParagraphsOf(navi),
                    HasTables = false,
                    Table = null,
                };

                tree.Append(chapter);
            }

            return tree;
        }

        private Paragraphs GetParagraphsOf(NccElement navi)
        {
            var nNext = GetNext(navi);
            // The last entry has no successor, so its paragraphs run to the end of its SMIL file.
            if (nNext != null)
                return GetParagraphsBetween(navi, nNext);

            return GetParagraphsFrom(navi);
        }

        private NccElement GetNext(NccElement nav)
        {
            var i = Array.IndexOf(navs, nav) + 1;
            // Returns the entry after nav, or null when nav is the last one; e.g. with three
            // entries, the entry at index 2 gives i = 3 and so null.
            return i >= navs.Length ? null : navs[i];
        }

        private Paragraphs GetParagraphsBetween(NccElement navi, NccElement nNext)
        {
            {
                // Both references are resolved to their SMIL documents, and the dictionary indexer
                // throws KeyNotFoundException if either one is missing; the bounded range is used
                // only when both resolve to the same document object.
                var smilFile = package.Smils[navi.Ref.ToDocumentUri()];
                var nextSmilFile = package.Smils[nNext.Ref.ToDocumentUri()];

                // 同じファイル内の要素
                if (ReferenceEquals(smilFile, nextSmilFile))
                {
                    // First throws if no element matches the fragment. If endItem comes before
                    // startItem, the TakeWhile runs to the end of the file.
                    var startItem = smilFile.Sequense.First(e => e.IsMatch(navi.Ref.Fragment));
                    var endItem = smilFile.Sequense.First(e => e.IsMatch(nNext.Ref.Fragment));
                    // SkipWhile drops the elements before startItem and TakeWhile stops just
                    // before endItem, so the end element belongs to the next chapter.
                    var smils = smilFile.Sequense.SkipWhile(e => !ReferenceEquals(e, startItem)).TakeWhile(e => !ReferenceEquals(e, endItem)).ToArray();
                    // SMILの読み取り。
                    return GetParagraphsBetween(smils);
                }
            }

            {
                // Reached when the next entry lies in another SMIL file: the range runs from the
                // start element to the end of this file, just as in GetParagraphsFrom.
                var smilFile = package.Smils[navi.Ref.ToDocumentUri()];

                var startItem = smilFile.Sequense.First(e => e.IsMatch(navi.Ref.Fragment));
                var smils = smilFile.Sequense.SkipWhile(e => !ReferenceEquals(e, startItem)).ToArray();

                // SMILの読み取り。
                return GetParagraphsBetween(smils);
            }
        }

        private Paragraphs GetParagraphsFrom(NccElement navi)
        {
            var smilFile = package.Smils[navi.Ref.ToDocumentUri()];
            var startItem = smilFile.Sequense.First(e => e.IsMatch(navi.Ref.Fragment));
            var smils = smilFile.Sequense.SkipWhile(e => !ReferenceEquals(e, startItem)).ToArray();

            // SMILの読み取り。
            return GetParagraphsBetween(smils);
        }

        /// <summary>
        /// 開始SMILから終了SMIL直前までのSMILブロックの列挙から、テキストの列挙に変換する。
        /// </summary>
        /// <param name="smils"></param>
        /// <returns></returns>
        private Paragraphs GetParagraphsBetween(DAISY2SmilElement[] smils)
        {
            // The paragraphs of all elements are joined in SMIL order and materialized by ToList,
            // so every XHTML read and image copy happens here.
            return new Paragraphs(smils.SelectMany(s => GetParagraphsPointing(s)).ToList());
        }

        /// <summary>
        /// SMILの指す要素の列挙から、テキストの列挙に変換する。
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private IEnumerable<Contents> GetParagraphsPointing(DAISY2SmilElement item)
        {
            // For a single SMIL element, text paragraphs come before image paragraphs.
            if (item.Text != null)
            {
                foreach (var contents in GetTextContents(item.Text))
                {
                    yield return contents;
                }
            }
            if (item.Image != null)
            {
                foreach (var img in item.Image)
                {
                    // Each image becomes its own single-image paragraph, in the order the element
                    // lists them.
                    var file = package.GetImage(img);
                    var contents = new Contents();
                    contents.AppendImage(file);
                    yield return contents;
                }
            }
        }

        /// <summary>
        /// テキスト要素が指しているXHTMLを読んでContentsに変換する。
        /// </summary>
        /// <param name="textUri"></param>
        /// <returns></returns>
        private IEnumerable<Contents> GetTextContents(Uri textUri)
        {
            // The document part of the reference selects the XHTML from the package; its fragment,
            // which Uri.Fragment returns with the leading '#', is passed to GetContent as the id
            // of the block to read.
            var docUri = textUri.ToDocumentUri();
            var doc = package.XHtmls[docUri];

            var id = textUri.Fragment;

            var block = doc.GetContent(id);
            foreach (var p in block)
            {
                yield return CreateContents(p);
            }
        }

        private Contents CreateContents(DAISY2ContentParagraph p)
        {
            // Each item of the XHTML paragraph becomes one Content, in order.
            return new Contents(p.Select(c => CreateContent(c)).ToList());
        }

        private Content CreateContent(object item)
        {
            // Uri items are image references and go through the package's image cache; every other
            // item is kept as its text.
            if (item is Uri)
            {
                return new Content(package.GetImage((Uri)item));
            }

            return new Content(item.ToString());
        }

        private readonly DAISY2Package package;
        private readonly NccElement[] navs;
    }
}
