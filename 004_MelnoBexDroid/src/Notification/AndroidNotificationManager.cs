/*
 * Turns platform notification callbacks into events that shared code subscribes to, and holds one
 * settings object filled from the strings in NotificationServiceSettings. Initialize copies those
 * strings, and GetNotificationSettings runs it lazily on first use. ReceiveToken attaches that
 * same settings object to each token event, so a token that arrives before any Initialize call
 * carries the settings as they stood before the copy. All events are raised with a null sender.
 */
using Android.OS;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.NotificationSDK.Abstraction;
using System;
using System.Security.Cryptography;
using MelnoBex.Droid.Notification;
using Xamarin.Forms;
using Valdelor.NotificationSDK.Class;

[assembly: Dependency(typeof(AndroidNotificationManager))]
namespace MelnoBex.Droid.Notification
{
    public class AndroidNotificationManager : INotificationManager
    {
        /// <summary>
        /// One settings object shared by GetNotificationSettings and every token event.
        /// </summary>
        NotificationSettingsModel settings = new NotificationSettingsModel();
        public bool Initialized {
            get => _Initialized;
            set => _Initialized = value;
        }

        public event EventHandler<NotificationEventArgs> NotificationReceived;
        public event EventHandler<NotificationEventArgs> OnTokenRefreshed;
        public event EventHandler LocalNotificationReceived;

        bool _Initialized { get; set; }

        public void Initialize()
        {
            // The values are copied exactly as stored; nothing here decodes them.
            settings.EncryptedApiEndpoint = NotificationServiceSettings.ApiEndpoint;
            settings.EncryptedApiKey = NotificationServiceSettings.ApiKey;
            settings.EncryptedConfigVersion = NotificationServiceSettings.ConfigVersion;
            settings.EncryptedFromId = NotificationServiceSettings.FromId;
            settings.EncryptedSenderId = NotificationServiceSettings.SenderId;
            settings.EncryptedSettingList = NotificationServiceSettings.SettingList;

            // Setting the flag makes later GetNotificationSettings calls skip the copy.
            _Initialized = true;
        }
        public void ReceiveNotification(string title, string message, string data)
        {
            var args = new NotificationEventArgs
            {
                Title = title,
                Message = message,
                Data = data
            };

            // With no subscribers, the null-conditional invoke makes the call a no-op.
            NotificationReceived?.Invoke(null, args);
        }

        public void ReceiveToken(string token)
        {
            var args = new NotificationEventArgs
            {
                Token = token,
                Settings = settings
            };

            OnTokenRefreshed?.Invoke(null, args);
        }

        public NotificationSettingsModel GetNotificationSettings()
        {
            // The settings are filled on first use, so callers do not need to call Initialize
            // themselves beforehand.
            if (!Initialized)
                Initialize();

            return settings;
        }

        public void SetBadge(int badgeNumber, string title = null)
        {
         
        }

        public void ClearBadge()
        {

        }

    }
}
