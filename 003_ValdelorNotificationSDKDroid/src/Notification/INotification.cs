/*
 * Contract that each push style implements to build and post one notification from a push model.
 */
using Android.Content;
using Valdelor.NotificationSDK.Models.Response;

namespace Valdelor.NotificationSDK.Droid.Notification
{
    public interface INotification
    {
        void GenerateNotification(Context context, System.Type activity, string CHANNEL_ID, NotificationApiModel push);
    }
}
