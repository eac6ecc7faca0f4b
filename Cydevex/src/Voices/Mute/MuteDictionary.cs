using Cydevex.Voices.SAPI.UserDictionary;

namespace Cydevex.JukeDoX.Voices.Mute
{
    /// <summary>
    /// ミュート辞書：読み上げの前に取り除く語句の一覧です。1 つのファイルから読み込み、同じファイルに保存します。
    /// It keeps its entries like a SAPI dictionary with no language; only their words are used.
    /// </summary>
    public class MuteDictionary : SAPIDictionary
    {
        public MuteDictionary(MuteDictionaryReader reader, MuteDictionaryWriter writer)
            : base(null, reader, writer)
        {
        }

        public override string DisplayName
        {
            get { return "ミュート辞書"; }
        }
    }
}
