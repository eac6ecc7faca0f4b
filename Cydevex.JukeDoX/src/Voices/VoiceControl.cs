/*
 * Wraps the speech engine for the application. It holds the voice setting, a mute dictionary read
 * from and written to one file, a test player, the MS voice control built on these, and a null
 * voice control. Synthesis splits the input with the splitter, renders each non-blank piece
 * through the MS control and appends the wave bytes into one buffer. Dictionary and language
 * queries go to the MS control, keyed by the language of the configured voice. The init info with
 * file locations and the serializable voice setting with change notifications are defined
 * alongside.
 */
using Cydevex.Voices;
using Cydevex.Voices.Dictionary;
using Cydevex.Voices.MS;
using Cydevex.Voices.Null;
using Cydevex.Voices.SAPI.UserDictionary;
using Cydevex.Voices.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Cydevex.JukeDoX.Voices
{
    public class VoiceControl : IVoiceService, System.IDisposable
    {
        private readonly VoiceControlInitInfo init;

        public VoiceControl(VoiceControlInitInfo init, VoiceSetting setting)
        {
            this.init = init;
            this.Setting = setting;
            // The reader and the writer share MutePath, so the mute dictionary loads from and
            // saves to the same file.
            this.Mute = new JukeDoX.Voices.Mute.MuteDictionary(new JukeDoX.Voices.Mute.MuteDictionaryReader(init.MutePath), new JukeDoX.Voices.Mute.MuteDictionaryWriter(init.MutePath));
            this.TestPlayer = new Cydevex.Voices.TestPlayer();
            // The MS control receives the same setting, mute dictionary and test player instances
            // that this object exposes.
            this.SAPI = new Cydevex.Voices.MS.MSVoiceControl(init, Setting, Mute, TestPlayer);
            this.Null = new Cydevex.Voices.Null.NullVoiceControl();
        }

        public ITextSplitter Splitter { get; } = new TextSplitter();

        public VoiceSetting Setting { get; }

        public JukeDoX.Voices.Mute.MuteDictionary Mute { get; }

        public Cydevex.Voices.TestPlayer TestPlayer { get; }

        public Cydevex.Voices.MS.MSVoiceControl SAPI { get; }

        public Cydevex.Voices.Null.NullVoiceControl Null { get; }

        public SynthesizedData Synth(string texttoread)
        {
            // Synthesis works on a copy, so the shared Setting object and its PropertyChanged
            // subscribers are not what gets passed down.
            var setting = this.Setting.CloneEx();
            return this.Synth(texttoread, ref setting);
        }

        public SynthesizedData Synth(string texttoread, ref VoiceSetting currentSetting)
        {
            // If the splitter yields no pieces, the loop never runs and an empty buffer comes back
            // with the original string.
            var texts = this.Splitter.Split(texttoread).ToArray();

            SynthesizedData data = new SynthesizedData() { OriginalString = texttoread, WaveBuffer = new byte[0] };

            foreach (var t in texts)
            {
                var newData = this.SynthText(t, ref currentSetting);

                // Each piece reallocates the buffer and copies everything so far. Pieces of 100
                // and 50 bytes give a 100-byte buffer, then a 150-byte one with the second piece
                // at offset 100.
                var newBuffer = new byte[data.WaveBuffer.Length + newData.WaveBuffer.Length];

                Buffer.BlockCopy(data.WaveBuffer, 0, newBuffer, 0, data.WaveBuffer.Length);
                Buffer.BlockCopy(newData.WaveBuffer, 0, newBuffer, data.WaveBuffer.Length, newData.WaveBuffer.Length);

                data.WaveBuffer = newBuffer;
            }

            return data;
        }

        private SynthesizedData SynthText(string text, ref VoiceSetting currentSetting)
        {
            // Blank pieces skip the engine and add no bytes.
            if (string.IsNullOrWhiteSpace(text))
            {
                return new SynthesizedData() { OriginalString = text, WaveBuffer = new byte[0] };
            }

            return this.SAPI.Synth(text, currentSetting);
        }

        public IVoiceDictionary GetDictionary(string context)
        {
            // The dictionary is chosen only by the language of the configured voice name; null
            // comes back when no language is found for it.
            var lang = this.SAPI.GetLanguage(this.Setting.SAPIName);

            if (lang == null) { return null; }

            return this.SAPI.Dictionaries[lang];
        }

        public IEnumerable<VoiceLanguage> GetSupportedLanguages()
        {
            // Several voices can share a language, so duplicates are removed.
            return this.SAPI.Voices.Select(v => v.Language).Distinct();
        }

        #region IDisposable Support
        private bool disposedValue = false; // 重複する呼び出しを検出するには

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                disposedValue = true;
            }
        }

        ~VoiceControl()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after the explicit dispose keeps the finalizer from running
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }
        #endregion
    }

    /// <summary>
    /// The mute file and the dictionary folder are in the per-user roaming folder.
    /// </summary>
    public class VoiceControlInitInfo : IVoiceInitInfo, IMSVoiceInitInfo
    {
        public VoiceControlInitInfo(IAppFolderService fol)
        {
            this.MuteExtension = ".mute";
            // The mute file is Default.mute in the roaming folder, and the extension is also kept
            // on its own.
            this.MutePath = System.IO.Path.Combine(fol.UserRomingFolder, "Default" + this.MuteExtension);

            this.ExportDescription = "JukeDoX3辞書エクスポートファイル";

            this.ExportExtension = ".txt";

            this.DictFolder = fol.UserRomingFolder;
            // Dictionary files are located by folder, prefix and extension; these values reach the
            // MS control through the init object it receives.
            this.DictPrefix = "sapi_";
            this.DictExtension = ".dic";

            this.MSSPEnabled = true;
        }

        public string MutePath { get; }

        public string MuteExtension { get; }

        public string ExportDescription { get; }

        public string ExportExtension { get; }

        public string DictFolder { get; }

        public string DictPrefix { get; }

        public string DictExtension { get; }

        public bool MSSPEnabled { get; }
    }

    [Serializable]
    public class VoiceSetting : IMSVoiceSetting, IVoiceSetting, ICloneable, INotifyPropertyChanged
    {
        /// <summary>
        /// The same defaults are set again in the constructor, in Reset and in ResetSAPI, so a
        /// change has to be made in all four places to stay consistent.
        /// </summary>
        private string _SAPIName = "Microsoft Haruka Desktop";
        private int _SAPISpeed = 10;
        private int _SAPIVolume = 75;
        private int _SAPIPitch = 3;

        public VoiceSetting()
        {
            this._SAPIName = "Microsoft Haruka Desktop";
            this._SAPISpeed = 10;
            this._SAPIVolume = 75;
            this._SAPIPitch = 3;
        }

        /// <summary>
        /// The event's backing field is excluded from serialization, so saving a setting does not
        /// include its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public string SAPIName
        {
            get
            {
                return this._SAPIName;
            }
            set
            {
                this.SetField(ref this._SAPIName, value);
            }
        }
        public int SAPISpeed
        {
            get
            {
                return this._SAPISpeed;
            }
            set
            {
                this.SetField(ref this._SAPISpeed, value);
            }
        }
        public int SAPIVolume
        {
            get
            {
                return this._SAPIVolume;
            }
            set
            {
                this.SetField(ref this._SAPIVolume, value);
            }
        }
        public int SAPIPitch
        {
            get
            {
                return this._SAPIPitch;
            }
            set
            {
                this.SetField(ref this._SAPIPitch, value);
            }
        }

        public VoiceSetting CloneEx()
        {
            return this.Clone() as VoiceSetting;
        }

        public object Clone()
        {
            // MemberwiseClone also copies the event delegate; clearing it keeps the copy from
            // notifying the original's listeners.
            var result = (VoiceSetting)this.MemberwiseClone();
            result.PropertyChanged = null;
            return result;
        }

        public void Reset()
        {
            // Going through the properties raises PropertyChanged for each value that actually
            // changes.
            this.SAPIName = "Microsoft Haruka Desktop";
            this.SAPISpeed = 10;
            this.SAPIVolume = 75;
            this.SAPIPitch = 3;
        }

        public void ResetSAPI()
        {
            this.SAPIName = "Microsoft Haruka Desktop";
            this.SAPISpeed = 10;
            this.SAPIVolume = 75;
            this.SAPIPitch = 3;
        }

        protected virtual bool SetField<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            // Assigning an equal value returns false and raises no event. CallerMemberName
            // supplies the property name, such as SAPISpeed, for the notification.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            this.RaisePropertyChanged(name);
            return true;
        }

        protected virtual void RaisePropertyChanged([CallerMemberName] string name = "")
            => this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
    }
}
