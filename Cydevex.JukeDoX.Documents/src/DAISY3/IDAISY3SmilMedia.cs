namespace Cydevex.JukeDoX.Documents.DAISY3
{
    /// <summary>
    /// text, audio, image のようなメディア要素。
    /// </summary>
    interface IDAISY3SmilMedia : IDAISY3SmilElement
    {
    }

    /// <summary>
    /// body の下に置ける要素。
    /// </summary>
    interface IDAISY3SmilBodyChild : IDAISY3SmilElement
    {
    }

    /// <summary>
    /// seq の下に置ける要素。
    /// </summary>
    interface IDAISY3SmilSeqChild : IDAISY3SmilElement
    {
    }

    /// <summary>
    /// par の下に置ける要素。
    /// </summary>
    interface IDAISY3SmilParChild : IDAISY3SmilElement
    {
    }
}
