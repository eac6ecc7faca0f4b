/*
 * Fixes the window size and closes the main window when asked.
 */
namespace Cydevex.JukeDoX.WindowManaging
{
    public interface IWindowService
    {
        void FixWindowSize();
        void CloseMainWindow();
    }
}
