using Cydevex.JukeDoX.Voices.Mute;
using Cydevex.Voices.MSSP;
using Cydevex.Voices.SAPI;
using Cydevex.Voices.SAPI.UserDictionary;
using System.Linq;

namespace Cydevex.Voices.MS
{
    /// <summary>
    /// SAPI と Speech Platform の声をまとめて扱います。声の言語ごとに発音辞書を 1 つ持ち、
    /// 合成は設定の SAPIName が指す声のエンジンに送ります。
    /// </summary>
    public class MSVoiceControl
    {
        private readonly IMSVoiceSynth[] synths;

        public MSVoiceControl(IMSVoiceInitInfo init, IMSVoiceSetting setting, MuteDictionary mute, TestPlayer player)
        {
            this.Setting = setting;
            this.TestPlayer = player;
            var sapi = new SAPIVoiceFactory(init).Create();
            var mssp = new MSSPVoiceFactory(init).Create();
            this.Voices = sapi.Concat(mssp).ToArray();
            foreach (var lang in this.Voices.Select(v => v.Language).Where(l => l != null).Distinct())
            {
                this.Dictionaries.Add(new SAPIDictionary(lang, new SAPIDictionaryReader(lang, init), new SAPIDictionaryWriter(lang, init)));
            }
            this.synths = new IMSVoiceSynth[]
            {
                new SAPIVoiceSynth(setting, sapi, this.Dictionaries, mute),
                new MSSPVoiceSynth(setting, mssp, this.Dictionaries, mute)
            };
        }

        public IMSVoiceSetting Setting { get; }

        public TestPlayer TestPlayer { get; }

        /// <summary>
        /// The SAPI voices, then the Speech Platform voices.
        /// </summary>
        public IMSVoice[] Voices { get; }

        public SAPIDictionaryCollection Dictionaries { get; } = new SAPIDictionaryCollection();

        /// <summary>
        /// 指定した名前の声の言語を返します。知らない名前なら null です。
        /// </summary>
        public VoiceLanguage GetLanguage(string voiceName)
        {
            return this.Voices.FirstOrDefault(v => v.IDName == voiceName)?.Language;
        }

        /// <summary>
        /// setting.SAPIName の声で合成します。An unknown name falls back to the first voice, as an
        /// engine falls back to its default voice; with no voices at all the buffer is empty.
        /// </summary>
        public SynthesizedData Synth(string text, IMSVoiceSetting setting)
        {
            var v = this.Voices.FirstOrDefault(i => i.IDName == setting.SAPIName) ?? this.Voices.FirstOrDefault();
            return this.Synth(text, v, setting);
        }

        /// <summary>
        /// 指定した言語の声で合成します。The voice of Setting is taken when it speaks that language.
        /// </summary>
        public SynthesizedData Synth(string text, VoiceLanguage language)
        {
            var v = this.Voices.Where(i => i.Language == language).OrderBy(i => i.IDName != this.Setting.SAPIName).FirstOrDefault();
            return this.Synth(text, v, this.Setting);
        }

        private SynthesizedData Synth(string text, IMSVoice v, IMSVoiceSetting setting)
        {
            if (v == null) return new SynthesizedData { OriginalString = text, WaveBuffer = new byte[0] };
            return this.synths.First(s => s.Voices.Contains(v)).Synth(text, v, setting);
        }
    }
}
