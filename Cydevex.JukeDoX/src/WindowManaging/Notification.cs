/*
 * Event data that carries a message for the user, marked as either information or an error.
 */
using System;

namespace Cydevex.JukeDoX.WindowManaging
{
    /// <summary>
    /// ユーザーへの通知
    /// </summary>
    public class Notification : EventArgs
    {
        public Notification(string message, NotificationType type)
        {
            this.Message = message;
            this.Type = type;
        }

        public string Message { get; }

        public NotificationType Type { get; }

        /// <summary>
        /// This enum is nested, so outside code refers to it as Notification.NotificationType.
        /// </summary>
        public enum NotificationType
        {
            Info,
            Error,
        }
    }
}
