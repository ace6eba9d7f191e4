/*
 * Holds the given list of notifications by reference, not a copy, so later changes to that list
 * show through Notifications.
 */
using System.Collections.Generic;
using Valdelor.NotificationSDK.Models.Response;

namespace Valdelor.NotificationSDK.ViewModels
{
    public class NotificationItemViewModel
    {
        public NotificationItemViewModel(List<NotificationApiModel> notifications)
        {
            Notifications = notifications;
        }

        public List<NotificationApiModel> Notifications { get; }
    }
}
