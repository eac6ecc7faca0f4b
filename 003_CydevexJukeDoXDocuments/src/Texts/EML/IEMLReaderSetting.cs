namespace Cydevex.JukeDoX.Documents.Texts.EML
{
    /// <summary>
    /// EMLファイルの読み取り設定。今のところ項目はありません
    /// </summary>
    public interface IEMLReaderSetting
    {
    }
}
