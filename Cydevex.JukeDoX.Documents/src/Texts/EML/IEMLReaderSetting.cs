namespace Cydevex.JukeDoX.Documents.Texts.EML
{
    /// <summary>
    /// メールの読み取り設定。いまは項目がない。
    /// </summary>
    public interface IEMLReaderSetting
    {
    }
}
