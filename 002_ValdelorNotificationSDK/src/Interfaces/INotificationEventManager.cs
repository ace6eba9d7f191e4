/*
 * Contract for the app-side event hub that NotificationHelper reaches through DependencyService.
 * Each trigger method pairs with an event, and NotificationExtraArgs carries the type and value
 * taken from ExtraData.
 */
using System;

namespace Valdelor.NotificationSDK.Interfaces
{
    public class NotificationExtraArgs : System.EventArgs
    {
        public string ExtraData { get; set; }
        public string ExtraDataType { get; set; }
    }

    public interface INotificationEventManager
    {
        event EventHandler<NotificationExtraArgs> NotificationReceivedWithExtraData;
        void ReceiveNotificationWithExtraData(
            string ExtraDataType,
            string ExtraData
        );

        event EventHandler<NotificationExtraArgs> NotificationListNeedsToBeRefreshed;
        void RefreshNotificationList();

    }
}
