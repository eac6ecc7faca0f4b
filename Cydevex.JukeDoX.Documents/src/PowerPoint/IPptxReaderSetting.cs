namespace Cydevex.JukeDoX.Documents.PowerPoint
{
    /// <summary>
    /// PowerPoint の読み取り設定。いまは項目がない。
    /// </summary>
    public interface IPptxReaderSetting
    {
    }
}
