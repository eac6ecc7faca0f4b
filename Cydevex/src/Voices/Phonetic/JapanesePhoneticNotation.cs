namespace Cydevex.Voices.Phonetic
{
    /// <summary>
    /// 日本語の発音記号 1 つの、ローマ字（Hitachi）表記と Land-H+ 表記の対です。
    /// The planes hold the table row by row. They are empty, so the converter finds no symbol. A
    /// Hitachi symbol must never be empty.
    /// </summary>
    public class JapanesePhoneticNotation
    {
        public JapanesePhoneticNotation(string hitachi, string landHplus)
        {
            this.Hitachi = hitachi;
            this.LandHplus = landHplus;
        }

        public string Hitachi { get; }

        public string LandHplus { get; }

        public static JapanesePhoneticNotation[][] PlaneS1 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneS2 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneA1 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneA2 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneB1 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneB2 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneC1 { get; } = new JapanesePhoneticNotation[0][];

        public static JapanesePhoneticNotation[][] PlaneC2 { get; } = new JapanesePhoneticNotation[0][];
    }
}
