// Stands in for AndroidX.Core.App's NotificationCompat (builder and styles) and NotificationManagerCompat, and AndroidX.AppCompat's AppCompatActivity.
using Android.App;
using Android.Content;
using Android.Graphics;

namespace AndroidX.Core.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();
            Style style;
            public Builder(Context context, string channelId) { n.ChannelId = channelId; }
            public Builder SetSmallIcon(int icon) { n.SmallIcon = icon; return this; }
            public Builder SetLargeIcon(Bitmap icon) { n.LargeIcon = icon; return this; }
            public Builder SetColor(int argb) { n.Color = argb; return this; }
            public Builder SetContentTitle(string title) { n.Title = title; return this; }
            public Builder SetContentText(string text) { n.Text = text; return this; }
            public Builder SetContentIntent(PendingIntent intent) { n.ContentIntent = intent; return this; }
            public Builder SetAutoCancel(bool autoCancel) { n.AutoCancel = autoCancel; return this; }
            public Builder SetDefaults(int defaults) { n.Defaults = defaults; return this; }
            public Builder SetVisibility(int visibility) { n.Visibility = visibility; return this; }
            public Builder SetStyle(Style style) { this.style = style; return this; }
            /// <summary>
            /// Every call returns the same Notification, changed in place by the style, whereas the
            /// AndroidX builder makes a new Notification on each Build.
            /// </summary>
            public Notification Build() { style?.Apply(n); return n; }
        }

        public abstract class Style : Java.Lang.Object
        {
            internal abstract void Apply(Notification n);
        }

        public class BigTextStyle : Style
        {
            string text;
            public BigTextStyle BigText(string cs) { text = cs; return this; }
            internal override void Apply(Notification n) => n.BigText = text;
        }

        public class BigPictureStyle : Style
        {
            string title, summary;
            Bitmap picture;
            public BigPictureStyle SetBigContentTitle(string title) { this.title = title; return this; }
            public BigPictureStyle SetSummaryText(string cs) { summary = cs; return this; }
            public BigPictureStyle BigPicture(Bitmap b) { picture = b; return this; }
            internal override void Apply(Notification n) { n.BigContentTitle = title; n.SummaryText = summary; n.BigPicture = picture; }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly NotificationManager manager;
        NotificationManagerCompat(NotificationManager manager) { this.manager = manager; }
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat((NotificationManager)context.GetSystemService(Context.NotificationService));
        public void Notify(int id, Notification notification) => manager.Notify(id, notification);
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity { }
}
