/*
 * Shows a text notification whose expanded view holds the full push message. Icon, colour and
 * tap-intent setup matches SimpleNotification, but without its colorPrimary tint. The push model
 * is serialized into the tap intent so the opened activity can read it back, and the notification
 * is posted under a random id. Errors are logged with the full exception and nothing is shown.
 */
using AndroidX.Core.App;
using Newtonsoft.Json;
using Android.Content;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Valdelor.NotificationSDK.Droid.Notification
{
    public class InteractiveNotification : INotification
    {
        public InteractiveNotification() { }

        public void GenerateNotification(Context context, System.Type activity, string CHANNEL_ID, Models.Response.NotificationApiModel push)
        {
            try
            {
                // A random id gives each push its own notification slot and PendingIntent request
                // code, so a new push normally adds a notification rather than replacing an
                // earlier one.
                var messageId = new System.Random().Next();

                NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(context, CHANNEL_ID);

                int defaultAppIcon = context.Resources.GetIdentifier("ic_launcher", "mipmap", context.PackageName);
                if (string.IsNullOrEmpty(push.IconDrawable))
                {
                    notificationBuilder.SetSmallIcon(defaultAppIcon);
                }
                else
                {
                    // When a custom drawable is named, the launcher mipmap becomes the large icon;
                    // if that name resolves to 0, the launcher is also used for the small icon.
                    notificationBuilder.SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, defaultAppIcon));
                    int iconId = context.Resources.GetIdentifier(push.IconDrawable, "drawable", context.PackageName);
                    if (iconId != 0)
                    {
                        notificationBuilder.SetSmallIcon(iconId);
                    }
                    else
                    {
                        notificationBuilder.SetSmallIcon(defaultAppIcon);
                    }
                }

                // Zero is treated as no colour, leaving the system accent in place.
                if (push.IconColor != 0)
                {
                    notificationBuilder.SetColor(push.IconColor);
                }

                string pushJson = JsonConvert.SerializeObject(push);
                Intent intent = new Intent(context, activity);

                intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                intent.PutExtra("Notification", pushJson);

                // Android 12 (S) and later reject PendingIntents that declare neither Mutable nor
                // Immutable, so Mutable is added there; OneShot lets the intent fire once.
                var flag = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Mutable | PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent;
                PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, messageId, intent, flag);
                PendingIntent deleteIntent = PendingIntent.GetBroadcast(Application.Context, messageId, intent, flag);

                notificationBuilder.SetContentTitle(push.Title);
                notificationBuilder.SetContentText(push.Message);
                notificationBuilder.SetContentIntent(pendingIntent);
                notificationBuilder.SetAutoCancel(true);
                notificationBuilder.SetDefaults((int)NotificationDefaults.All);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    notificationBuilder.SetVisibility((int)NotificationVisibility.Public);
                }

                NotificationCompat.BigTextStyle bigText = new NotificationCompat.BigTextStyle();
                // Big-text style lets a long Message show in full when the notification is
                // expanded, instead of one truncated line.
                notificationBuilder.SetStyle(bigText.BigText(push.Message));

                var notificationManager = NotificationManagerCompat.From(context);
                notificationManager.Notify(messageId, notificationBuilder.Build());
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Error(nameof(InteractiveNotification), ex.ToString());
            }
        }
    }
}
