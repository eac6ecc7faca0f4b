// Stand-in for the Windows speech engines System.Speech (SAPI) and Microsoft.Speech (the Speech
// Platform), with only the members the voice library calls. Both assemblies are built from this
// file; MICROSOFT_SPEECH picks the namespace and the voice names. The installed voices are
// espeak-ng's voices, and Speak hands the prompt's SSML to espeak-ng, which writes 22050 Hz, 16-bit,
// mono PCM: the one format the voice library asks for.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
#if MICROSOFT_SPEECH
using Microsoft.Speech.AudioFormat;
#else
using System.Speech.AudioFormat;
#endif

#if MICROSOFT_SPEECH
namespace Microsoft.Speech.AudioFormat
#else
namespace System.Speech.AudioFormat
#endif
{
    public enum AudioBitsPerSample { Eight = 8, Sixteen = 16 }

    public enum AudioChannel { Mono = 1, Stereo = 2 }

    public class SpeechAudioFormatInfo
    {
        public SpeechAudioFormatInfo(int samplesPerSecond, AudioBitsPerSample bitsPerSample, AudioChannel channel)
        {
        }
    }
}

#if MICROSOFT_SPEECH
namespace Microsoft.Speech.Synthesis
#else
namespace System.Speech.Synthesis
#endif
{
    public enum VoiceGender { NotSet, Male, Female, Neutral }

    public class VoiceInfo
    {
        internal VoiceInfo(string name, CultureInfo culture, VoiceGender gender, string file)
        {
            this.Name = name;
            this.Culture = culture;
            this.Gender = gender;
            this.File = file;
        }

        public string Name { get; }

        public CultureInfo Culture { get; }

        public VoiceGender Gender { get; }

        public IDictionary<string, string> AdditionalInfo { get; } = new Dictionary<string, string> { { "Vendor", "eSpeak NG" } };

        /// <summary>espeak-ng's voice file, such as jpx/ja, given to its -v option.</summary>
        internal string File { get; }
    }

    public class InstalledVoice
    {
        internal InstalledVoice(VoiceInfo info)
        {
            this.VoiceInfo = info;
        }

        public VoiceInfo VoiceInfo { get; }

        public bool Enabled { get; } = true;
    }

    public class PromptBuilder
    {
        private readonly Stack<string> voices = new Stack<string>();

        /// <summary>The SSML pieces in order, each with the name of the voice that speaks it.</summary>
        internal readonly List<KeyValuePair<string, string>> Parts = new List<KeyValuePair<string, string>>();

        public PromptBuilder(CultureInfo culture)
        {
        }

        public void StartVoice(string name) => voices.Push(name);

        public void EndVoice() => voices.Pop();

        public void AppendSsmlMarkup(string ssmlMarkup)
            => Parts.Add(new KeyValuePair<string, string>(voices.Count > 0 ? voices.Peek() : null, ssmlMarkup));
    }

    public sealed class SpeechSynthesizer : IDisposable
    {
#if MICROSOFT_SPEECH
        private const string NamePrefix = "eSpeak NG Platform ";
#else
        private const string NamePrefix = "eSpeak NG ";
#endif

        private static readonly Lazy<ReadOnlyCollection<InstalledVoice>> voices
            = new Lazy<ReadOnlyCollection<InstalledVoice>>(ListVoices);

        private Stream output;

        /// <summary>-10 (a third of the normal speed) to 10 (three times it).</summary>
        public int Rate { get; set; }

        /// <summary>0 to 100, the normal loudness.</summary>
        public int Volume { get; set; } = 100;

        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices() => voices.Value;

        public void SetOutputToAudioStream(Stream audioDestination, SpeechAudioFormatInfo formatInfo)
        {
            output = audioDestination;
        }

        /// <summary>
        /// Speaks each piece with the voice it was started with (an unknown name falls back to the
        /// first voice, as the engine's default voice) and writes the raw PCM to the output stream.
        /// </summary>
        public void Speak(PromptBuilder prompt)
        {
            foreach (var part in prompt.Parts)
            {
                var v = voices.Value.FirstOrDefault(i => i.VoiceInfo.Name == part.Key) ?? voices.Value.First();
                var wpm = (int)Math.Round(175 * Math.Pow(3, Rate / 10.0));
                var args = $"-m -v {v.VoiceInfo.File} -s {Math.Max(80, Math.Min(450, wpm))} -a {Volume} --stdout";
                var pcm = GetData(Run(args, "<speak>" + part.Value + "</speak>"));
                output.Write(pcm, 0, pcm.Length);
            }
        }

        public void Dispose()
        {
            output = null;
        }

        private static byte[] Run(string args, string input)
        {
            var psi = new ProcessStartInfo("espeak-ng", args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (var p = Process.Start(psi))
            using (var ms = new MemoryStream())
            {
                var bytes = Encoding.UTF8.GetBytes(input);
                var writing = Task.Run(() =>
                {
                    p.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                    p.StandardInput.Close();
                });
                p.StandardOutput.BaseStream.CopyTo(ms);
                writing.Wait();
                p.WaitForExit();
                return ms.ToArray();
            }
        }

        /// <summary>The samples of a RIFF file: everything after the data chunk's header.</summary>
        private static byte[] GetData(byte[] wav)
        {
            var pos = 12;
            while (pos + 8 <= wav.Length)
            {
                var size = BitConverter.ToInt32(wav, pos + 4);
                if (Encoding.ASCII.GetString(wav, pos, 4) == "data")
                    return wav.Skip(pos + 8).ToArray();
                pos += 8 + size;
            }
            return new byte[0];
        }

        /// <summary>
        /// Reads `espeak-ng --voices`. A voice's culture is the first of its language codes (its own,
        /// then its other languages, each shortened at a hyphen until the runtime knows it) that the
        /// runtime knows; a voice with none is left out.
        /// </summary>
        private static ReadOnlyCollection<InstalledVoice> ListVoices()
        {
            var list = new List<InstalledVoice>();
            var line = new Regex(@"^\s*\d+\s+(\S+)\s+\S*/(\S)\s+(\S+)\s+(\S+)(.*)$");
            foreach (Match m in Encoding.UTF8.GetString(Run("--voices", "")).Split('\n').Select(l => line.Match(l)))
            {
                if (!m.Success) continue;
                var codes = new[] { m.Groups[1].Value }.Concat(Regex.Matches(m.Groups[5].Value, @"\((\S+) \d+\)").Cast<Match>().Select(o => o.Groups[1].Value));
                var culture = codes.Select(GetCulture).FirstOrDefault(c => c != null);
                if (culture == null) continue;
                var gender = m.Groups[2].Value == "M" ? VoiceGender.Male : m.Groups[2].Value == "F" ? VoiceGender.Female : VoiceGender.NotSet;
                var name = NamePrefix + m.Groups[3].Value.Replace('_', ' ');
                list.Add(new InstalledVoice(new VoiceInfo(name, culture, gender, m.Groups[4].Value)));
            }
            return list.AsReadOnly();
        }

        /// <summary>
        /// espeak-ng names Mandarin and Cantonese by language alone (cmn, yue; its other code is the
        /// neutral zh). Their voices get the specific cultures the engine speaks, as a Windows
        /// engine's Chinese voices have.
        /// </summary>
        private static readonly Dictionary<string, string> ChineseCultures = new Dictionary<string, string> { { "cmn", "zh-CN" }, { "yue", "zh-HK" } };

        private static CultureInfo GetCulture(string code)
        {
            for (; ; )
            {
                try
                {
                    return new CultureInfo(ChineseCultures.TryGetValue(code, out var specific) ? specific : code);
                }
                catch (CultureNotFoundException)
                {
                    var i = code.LastIndexOf('-');
                    if (i < 0) return null;
                    code = code.Substring(0, i);
                }
            }
        }
    }
}
