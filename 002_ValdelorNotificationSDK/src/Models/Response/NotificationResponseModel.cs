/*
 * Server reply: a list of notifications and a badge count, wrapped in Data.
 */
using System.Collections.Generic;

namespace Valdelor.NotificationSDK.Models.Response
{
    public class NotificationResponseModel
    {
        public NotificationResponseDataModel Data { get; set; }
    }

    public class NotificationResponseDataModel
    {
        /// <summary>
        /// Starts as an empty list, so it is not null unless the JSON sets it to null.
        /// </summary>
        public List<NotificationApiModel> Notifications { get; set; } = new List<NotificationApiModel>();
        public int BadgeNumber { get; set; }
    }
}
