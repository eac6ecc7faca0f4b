using Cydevex.JukeDoX.Playback;
using Cydevex.Voices.Text;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class TextSplitterTests
    {
        [Fact]
        public void PiecesJoinBackKeepToTheLengthAndWalkBothWays()
        {
            var text = "今日は晴れ。明日は、雨でしょう。あさっては曇り、その次はたぶん雪が降るでしょう！終わり";
            var splitter = new TextSplitter(8);

            var pieces = splitter.Split(text).ToArray();

            Assert.Equal(new[] { "今日は晴れ。", "明日は、", "雨でしょう。", "あさっては曇り、", "その次はたぶん雪", "が降るでしょう！", "終わり" }, pieces);
            Assert.Equal(text, string.Concat(pieces));
            // Starting on the last piece, the walker steps back to the start, then forward to the end.
            var walker = new TextWalker(text, text.Length - pieces.Last().Length, splitter);
            var back = new List<string> { walker.Current.Text };
            while (walker.MovePrev()) back.Insert(0, walker.Current.Text);
            var forward = new List<string> { walker.Current.Text };
            while (walker.MoveNext()) forward.Add(walker.Current.Text);
            Assert.Equal(pieces, back);
            Assert.Equal(pieces, forward);
            // Stepping back from the end meets the first piece without reading any of it again.
            walker = new TextWalker("あいうえおかきくけこさしすせそたちつてと", 0, splitter);
            walker.MoveEnd();
            back = new List<string> { walker.Current.Text };
            while (walker.MovePrev()) back.Insert(0, walker.Current.Text);
            Assert.Equal(new[] { "あいうえおかきく", "けこさし", "すせそたちつてと" }, back);
        }
    }
}
