/*
 * Shows the update check as an asynchronous task that has no result value.
 */
using System.Threading.Tasks;

namespace Cydevex.JukeDoX.UpdateCheck
{
    public interface IUpdateChekerService
    {
        Task ShowUpdateCheck();
    }
}
