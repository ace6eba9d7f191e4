/*
 * Event arguments and the platform contract for push notifications. ReceiveNotification takes the
 * title, message and data that NotificationEventArgs holds, and ReceiveToken takes its token. The
 * bridge relays these through NotificationReceived and OnTokenRefreshed, while
 * GetNotificationSettings returns the same model type as the Settings property.
 */
using System;
using Valdelor.Etailer.Models;

namespace Valdelor.Etailer.Interfaces
{
    public class NotificationEventArgs : EventArgs
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Data { get; set; }
        public string Token { get; set; }
        public NotificationSettingsModel Settings { get; set; }
    }

    /// <summary>
    /// The platform's push notification bridge: it relays received notifications and tokens as events.
    /// </summary>
    public interface INotificationManager
    {
        bool Initialized { get; set; }
        event EventHandler<NotificationEventArgs> NotificationReceived;
        event EventHandler<NotificationEventArgs> OnTokenRefreshed;
        void Initialize();
        void ReceiveNotification(string title, string message, string data);
        void ReceiveToken(string token);
        NotificationSettingsModel GetNotificationSettings();
        /// <summary>
        /// The title is optional and defaults to null, so a caller can set a badge count alone.
        /// </summary>
        void SetBadge(int badgeNumber, string title = null);
        void ClearBadge();
    }
}
