/*
 * Raises Notified, with a Notification as its event data.
 */
using System;

namespace Cydevex.JukeDoX.WindowManaging
{
    public interface INotificator
    {
        event EventHandler<Notification> Notified;
    }
}
