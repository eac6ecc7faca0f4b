/*
 * Writes a small CSV file, reads it through ReaderSelector and flattens the single chapter's table
 * into one string, with rows joined by | and cells by /, to compare with the expected layout.
 */
using Cydevex.JukeDoX.Documents;
using System.IO;
using System.Linq;
using Xunit;

namespace Cydevex.Tests
{
    public class CSVReaderTests
    {
        // 引用符の中の区切り文字は項目を分けない。区切り文字は設定のもの
        [Theory]
        [InlineData(",", "名前,\"東京,大阪\"\r\n一,二,三\r\n", "名前/東京,大阪|一/二/三")]
        [InlineData("\t", "名前\t\"東京\t大阪\"\r\n一,二\t三\r\n", "名前/東京\t大阪|一,二/三")]
        public void ReadsRowsAndCellsOnTheSetDelimiters(string delimiter, string csv, string expected)
        {
            var path = Path.Combine(ReaderTestHelper.NewFolder(), "表.csv");
            File.WriteAllText(path, csv);
            var setting = new ReaderSetting();
            // The comma row keeps the default setting, so it relies on the defaults splitting on
            // commas; in the tab row, the comma in 一,二 stays inside the cell.
            if (delimiter != ",")
            {
                setting.CSVDelimiters = new[] { delimiter };
            }

            var doc = ReaderTestHelper.Read(new ReaderSelector(setting, ReaderTestHelper.Cache()).Select(path));

            var chapter = doc.ChapterTree.Children.Single();
            Assert.True(chapter.HasTables);
            Assert.Equal(expected, string.Join("|", chapter.Table.Select(r => string.Join("/", r.Select(c => c.Text)))));
            Assert.Contains(doc.Properties, p => p.Value == "表.csv");
        }
    }
}
