/*
 * Shows a plain text notification with a big-text expanded view. When the push names a drawable on
 * Lollipop and later, the small icon is tinted with the app's colorPrimary resource. Icon, colour,
 * tap intent and style are set on one NotificationCompat builder, then posted under a random id.
 * The push travels to the opened activity as JSON in the intent, and exceptions are logged and
 * suppress the notification.
 */
using AndroidX.Core.App;
using Newtonsoft.Json;
using Android.Content;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Valdelor.NotificationSDK.Droid.Notification
{
    public class SimpleNotification : INotification
    {
        public SimpleNotification() { }

        public void GenerateNotification(Context context, System.Type activity, string CHANNEL_ID, Models.Response.NotificationApiModel push)
        {
            try
            {
                var messageId = new System.Random().Next();

                NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(context, CHANNEL_ID);

                int defaultAppIcon = context.Resources.GetIdentifier("ic_launcher", "mipmap", context.PackageName);
                // Resolved from the colour resource id to a colour value; 0 keeps the system default.
                int smallIconColor = context.Resources.GetIdentifier("colorPrimary", "color", context.PackageName);
                if (smallIconColor != 0) smallIconColor = AndroidX.Core.Content.ContextCompat.GetColor(context, smallIconColor);
                // Without a drawable name only the launcher small icon is set, with no large icon
                // and no colorPrimary tint.
                if (string.IsNullOrEmpty(push.IconDrawable))
                {
                    notificationBuilder.SetSmallIcon(defaultAppIcon);
                }
                else
                {                 
                    notificationBuilder.SetLargeIcon(BitmapFactory.DecodeResource(context.Resources, defaultAppIcon));
                    int iconId = context.Resources.GetIdentifier(push.IconDrawable, "drawable", context.PackageName);
                    if (iconId != 0)             
                    {
                        // Both branches set the same small icon; only Lollipop and later also
                        // apply the tint.
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                        {
                            notificationBuilder.SetSmallIcon(iconId);
                            notificationBuilder.SetColor(smallIconColor);
                        }
                        else
                        {
                            notificationBuilder.SetSmallIcon(iconId);
                        }
                    }
                    else
                    {
                        if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                        {
                            notificationBuilder.SetSmallIcon(defaultAppIcon);
                            notificationBuilder.SetColor(smallIconColor);
                        }
                        else
                        {
                            notificationBuilder.SetSmallIcon(defaultAppIcon);
                        }
                    }
                }

                // Runs after the tint, so a nonzero push IconColor overrides colorPrimary, while
                // zero keeps whatever colour was set above.
                if (push.IconColor != 0)
                {
                    notificationBuilder.SetColor(push.IconColor);
                }

                string pushJson = JsonConvert.SerializeObject(push);
                // The push is serialized under the Notification extra so the activity can rebuild
                // it. ClearTop finishes any activities above an existing instance of that activity
                // instead of stacking a new one.
                Intent intent = new Intent(context, activity);

                intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                intent.PutExtra("Notification", pushJson);

                // On Android 12 and later a PendingIntent must state its mutability, so Mutable is
                // added there; UpdateCurrent refreshes the extras if a PendingIntent with the same
                // request code already exists.
                var flag = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Mutable | PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent: PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent;
                // messageId is also the request code, which keeps each push's PendingIntent
                // separate.
                PendingIntent pendingIntent = PendingIntent.GetActivity(Application.Context, messageId, intent, flag);
                PendingIntent deleteIntent = PendingIntent.GetBroadcast(Application.Context, messageId, intent, flag);

                notificationBuilder.SetContentTitle(push.Title);
                notificationBuilder.SetContentText(push.Message);
                notificationBuilder.SetContentIntent(pendingIntent);
                notificationBuilder.SetAutoCancel(true);
                // Applies the default sound, vibration and lights.
                notificationBuilder.SetDefaults((int)NotificationDefaults.All);


                NotificationCompat.BigTextStyle bigText = new NotificationCompat.BigTextStyle();
                notificationBuilder.SetStyle(bigText.BigText(push.Message));

                if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                {
                    // Public visibility shows the full content on the lock screen.
                    notificationBuilder.SetVisibility((int)NotificationVisibility.Public);
                }

                var notificationManager = NotificationManagerCompat.From(context);
                notificationManager.Notify(messageId, notificationBuilder.Build());
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Error(nameof(SimpleNotification), ex.ToString());
            }
        }
    }
}
