/*
 * Registered with the Xamarin.Forms DependencyService, it turns notification calls into two events
 * that subscribers can listen to.
 */
using System;
using Valdelor.NotificationSDK.Interfaces;
using Xamarin.Forms;

[assembly: Dependency(typeof(Valdelor.Etailer.Helpers.NotificationEventManager))]

namespace Valdelor.Etailer.Helpers
{
    public class NotificationEventManager : INotificationEventManager
    {
        public event EventHandler<NotificationExtraArgs> NotificationReceivedWithExtraData;
        public event EventHandler<NotificationExtraArgs> NotificationListNeedsToBeRefreshed;

        public void ReceiveNotificationWithExtraData(string Type, string Data)
        {
            var args = new NotificationExtraArgs()
            {
                ExtraData = Data,
                ExtraDataType = Type
            };
            // Raised with a null sender; with no subscribers the call does nothing.
            NotificationReceivedWithExtraData?.Invoke(null, args);
        }

        public void RefreshNotificationList()
        {
            // Both sender and event args are null, so handlers must not read the args.
            NotificationListNeedsToBeRefreshed?.Invoke(null, null);
        }
    }
}
