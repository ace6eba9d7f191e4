/*
 * Picks a notification builder from the push's PushType and runs it at once; Simple pushes and any
 * unrecognised type both use SimpleNotification.
 */
using static Valdelor.NotificationSDK.Enums.Enums;

namespace Valdelor.NotificationSDK.Droid.Notification
{
    public class NotificationFactory
    {
        public static void CreateLocalNotification(Android.Content.Context context, System.Type activity, string CHANNEL_ID, Models.Response.NotificationApiModel push)
        {
            INotification notification = null;
            switch (push.PushType)
            {
                case PushTypes.Simple:
                    notification = new SimpleNotification();
                    break;
                case PushTypes.Image:
                    notification = new ExpandedNotification();
                    break;
                case PushTypes.Interactive:
                    notification = new InteractiveNotification();
                    break;
                default:
                    notification = new SimpleNotification();
                    break;
            }
            // For Image pushes this returns before the notification is posted, because
            // ExpandedNotification finishes only after its image download completes.
            notification.GenerateNotification(context, activity, CHANNEL_ID, push);
        }
    }
}
