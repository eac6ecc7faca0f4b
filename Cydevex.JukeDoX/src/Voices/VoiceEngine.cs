/*
 * Values are shifted left by 16 bits, so the first member is 0, SAPI is 65536, and the low 16 bits
 * stay zero.
 */
namespace Cydevex.JukeDoX.Voices
{
    public enum VoiceEngine {
        FineSpeech = 0 << 16,
        SAPI = 1 << 16,
    }
}
