/*
 * Writes a small RTF file with one ASCII line and one line of Unicode escapes, reads it with
 * whatever reader the selector picks, and checks the chapter name and both lines.
 */
using Cydevex.JukeDoX.Documents;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class Xdoc2txtReaderTests
    {
        // xdoc2txt で読む形式（ここでは RTF）は、その本文を持つ一つの章になる
        [Fact]
        public void ReadsRtfTextIntoOneChapter()
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "memo.rtf");
            File.WriteAllText(path, @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Hello RTF.\par \u26085?\u26412?\u-30050?\par}");

            var doc = ReaderTestHelper.Read(new ReaderSelector(new ReaderSetting(), ReaderTestHelper.Cache()).Select(path));

            var chapter = doc.ChapterTree.Children.Single();
            Assert.Equal("memo", chapter.Name);
            // Line breaks inside the single paragraph may be CR, LF or both, so the text is split
            // on either character and empty pieces are dropped.
            Assert.Equal(new[] { "Hello RTF.", "日本語" }, chapter.Paragraphs.Single().Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
