using Cydevex.Voices.MS;

namespace Cydevex.Tests
{
    /// <summary>
    /// Dictionary files in a new temporary folder, the Speech Platform on.
    /// </summary>
    class VoiceTestInit : IMSVoiceInitInfo
    {
        public string DictFolder { get; } = TempAppFolders.NewFolder();
        public string DictPrefix => "sapi_";
        public string DictExtension => ".dic";
        public bool MSSPEnabled => true;
    }

    class VoiceTestSetting : IMSVoiceSetting
    {
        public string SAPIName { get; set; }
        public int SAPISpeed { get; set; } = 10;
        public int SAPIVolume { get; set; } = 75;
        public int SAPIPitch { get; set; } = 3;
    }
}
