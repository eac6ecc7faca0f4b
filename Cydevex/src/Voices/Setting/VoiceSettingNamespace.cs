// The synthesizers import Cydevex.Voices.Setting; the setting types they use live in
// Cydevex.Voices and Cydevex.Voices.MS, so this namespace holds nothing.
namespace Cydevex.Voices.Setting
{
}
