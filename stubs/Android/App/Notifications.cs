// Stands in for Android.App's Notification, NotificationChannel, NotificationManager, PendingIntent and AlertDialog: posted notifications land in AndroidStandIn.Host.Posted.
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidStandIn;

namespace Android.App
{
    public enum NotificationImportance { None = 0, Min = 1, Low = 2, Default = 3, High = 4, Max = 5 }

    [Flags]
    public enum NotificationDefaults { All = -1 }

    public enum NotificationVisibility { Secret = -1, Private = 0, Public = 1 }

    [Flags]
    public enum PendingIntentFlags { Mutable = 0x02000000, Immutable = 0x04000000, UpdateCurrent = 0x08000000, OneShot = 0x40000000 }

    public class Notification : Java.Lang.Object
    {
        public int Id { get; internal set; }
        public string ChannelId { get; internal set; }
        public string Title { get; internal set; }
        public string Text { get; internal set; }
        // What the expanded view shows: BigTextStyle's text, or BigPictureStyle's title, summary and picture.
        public string BigText { get; internal set; }
        public string BigContentTitle { get; internal set; }
        public string SummaryText { get; internal set; }
        public Graphics.Bitmap BigPicture { get; internal set; }
        public Graphics.Bitmap LargeIcon { get; internal set; }
        public int SmallIcon { get; internal set; }
        public int Color { get; internal set; }
        public int Visibility { get; internal set; }
        public int Defaults { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public string Description { get; set; }
    }

    public class NotificationManager : Java.Lang.Object
    {
        readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();

        /// <summary>
        /// A channel whose id was already created is replaced whole here; Android keeps the
        /// existing channel and updates only its name, description and, in some cases, importance.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel) { lock (channels) channels[channel.Id] = channel; }
        public NotificationChannel GetNotificationChannel(string channelId) { lock (channels) return channels.TryGetValue(channelId, out var c) ? c : null; }

        // From API 26 a notification on a channel the app never created is dropped, as Android does.
        public void Notify(int id, Notification notification)
        {
            if (Host.SdkInt >= 26 && GetNotificationChannel(notification.ChannelId ?? "") == null)
            {
                Util.Log.Error("NotificationService", "No Channel found for channel " + notification.ChannelId);
                return;
            }
            notification.Id = id;
            lock (Host.Posted)
            {
                int i = Host.Posted.FindIndex(n => n.Id == id);
                if (i >= 0) Host.Posted[i] = notification; else Host.Posted.Add(notification);
            }
        }
    }

    public class PendingIntent : Java.Lang.Object
    {
        PendingIntent(Intent intent, int requestCode, PendingIntentFlags flags) { Intent = intent; RequestCode = requestCode; Flags = flags; }
        // What the system delivers when the PendingIntent is sent.
        public Intent Intent { get; }
        public int RequestCode { get; }
        public PendingIntentFlags Flags { get; }

        /// <summary>
        /// The context is ignored and every call makes a new PendingIntent; Android returns the
        /// existing one for an equal intent and request code, and the UpdateCurrent and OneShot
        /// flags stored here change nothing.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Create(requestCode, intent, flags);
        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Create(requestCode, intent, flags);

        static PendingIntent Create(int requestCode, Intent intent, PendingIntentFlags flags)
        {
            if (Host.SdkInt >= 31 && (flags & (PendingIntentFlags.Mutable | PendingIntentFlags.Immutable)) == 0)
                throw new Java.Lang.IllegalArgumentException("Targeting S+ requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            return new PendingIntent(intent, requestCode, flags);
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            string title, message, negative;
            public Builder(Context context) { }
            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { negative = text; return this; }
            /// <summary>
            /// Show only prints the title, message and negative button text; no dialog appears and
            /// the SetNegativeButton handler is never called, unlike Android, where tapping the
            /// button runs it.
            /// </summary>
            public AlertDialog Show() { Host.Print("[dialog " + title + ": " + message + " (" + negative + ")]"); return new AlertDialog(); }
        }
    }
}
