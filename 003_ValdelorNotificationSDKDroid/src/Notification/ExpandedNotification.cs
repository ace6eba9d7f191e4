/*
 * Shows an Android notification with a large picture downloaded from the push's image URL. The
 * icon, colour and tap-intent setup matches the other INotification implementations.
 * GenerateNotification first awaits the image load through GetBitmap, then fills a
 * NotificationCompat builder and posts it through NotificationManagerCompat under a random id. Any
 * failure, including a bad URL or a failed download, is logged and no notification is shown.
 */
using AndroidX.Core.App;
using Xamarin.Forms.Platform.Android;
using Newtonsoft.Json;
using Android.Content;
using Android.App;
using Android.Graphics;
using Android.OS;

namespace Valdelor.NotificationSDK.Droid.Notification
{
    public class ExpandedNotification : INotification
    {
        public ExpandedNotification() { }


        /// <summary>
        /// Declared async void, so a caller such as NotificationFactory regains control at the
        /// first await and the notification appears later; exceptions never reach the caller
        /// because the catch below absorbs them.
        /// </summary>
        public async void GenerateNotification(Context context, System.Type activity, string CHANNEL_ID, Models.Response.NotificationApiModel push)
        {
            try
            {
                // System.Uri throws on a null or malformed ImageURL, which lands in the catch and
                // skips the notification entirely.
                var getImageSource = System.Threading.Tasks.Task<Xamarin.Forms.ImageSource>.Factory.StartNew(() => Xamarin.Forms.ImageSource.FromUri(new System.Uri(push.ImageURL)));
                var img = await getImageSource;
                var image = new Xamarin.Forms.Image { Source = img };
                // The Image wrapper only carries the source into GetBitmap, which hands it to the
                // Xamarin.Forms Android image loader to produce a platform Bitmap.
                var bitmap = await GetBitmap(image,context);

                var messageId = new System.Random().Next();

                NotificationCompat.Builder notificationBuilder = new NotificationCompat.Builder(context, CHANNEL_ID);

                int defaultAppIcon = context.Resources.GetIdentifier("ic_launcher", "mipmap", context.PackageName);
                if (string.IsNullOrEmpty(push.IconDrawable))
                {
                    notificationBuilder.SetSmallIcon(defaultAppIcon);
                }
                else
                {
                    // The downloaded bitmap is used as the large icon only when the push names a
                    // drawable; without one, just the launcher small icon is set.
                    notificationBuilder.SetLargeIcon(bitmap);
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

                if (push.IconColor != 0)
                {
                    notificationBuilder.SetColor(push.IconColor);
                }


                string pushJson = JsonConvert.SerializeObject(push);
                Intent intent = new Intent(context, activity);

                intent.AddFlags(Android.Content.ActivityFlags.ClearTop);
                intent.PutExtra("Notification", pushJson);

                var flag = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Mutable | PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent : PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent;
                // messageId is both the notification id and the request code, so each push gets
                // its own PendingIntent instead of UpdateCurrent overwriting an earlier one's
                // extras.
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

                var bigPictureStyle = new NotificationCompat.BigPictureStyle();
                // The expanded view shows the bitmap with ImageTitle and ImageSummary, while the
                // collapsed view keeps Title and Message.
                notificationBuilder.SetStyle(bigPictureStyle.SetSummaryText(push.ImageSummary)
                    .SetBigContentTitle(push.ImageTitle)
                    .BigPicture(bitmap)
                );

                var notificationManager = NotificationManagerCompat.From(context);

                // Posting under a fresh random id normally adds a new notification rather than
                // replacing a previous one.
                notificationManager.Notify(messageId, notificationBuilder.Build());
            }
            catch (System.Exception ex)
            {
                Android.Util.Log.Debug("MyFirebaseMsgService", "Exception: GenerateNotification" + ex.Message);
            }
        }


        System.Threading.Tasks.Task<Bitmap> GetBitmap(Xamarin.Forms.Image image, Context context)
        {
            var imageHandler = new ImageLoaderSourceHandler();
            return imageHandler.LoadImageAsync(image.Source, context);
        }
    }
}
