// Stands in for Firebase.Analytics (which keeps and prints what was logged) and Firebase.Messaging (the service the host delivers pushes and tokens to).
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using AndroidStandIn;

namespace Firebase.Analytics
{
    public static class EventName { public const string ScreenView = "screen_view"; }

    public static class ParameterName
    {
        public const string ScreenName = "screen_name";
        public const string ScreenClass = "screen_class";
    }

    public class FirebaseAnalytics : Java.Lang.Object
    {
        static readonly FirebaseAnalytics instance = new FirebaseAnalytics();
        public static FirebaseAnalytics GetInstance(Context context) => instance;
        public List<(string Name, Bundle Parameters)> Events { get; } = new List<(string, Bundle)>();
        public string UserId { get; private set; }

        /// <summary>
        /// Events are kept in Events and printed instead of being sent; the real FirebaseAnalytics
        /// queues them for upload to Firebase.
        /// </summary>
        public void LogEvent(string name, Bundle parameters)
        {
            lock (Events) Events.Add((name, parameters));
            Host.Print("[analytics " + name + (parameters != null ? " " + parameters : "") + "]");
        }

        public void SetUserId(string id) { UserId = id; Host.Print("[analytics user " + id + "]"); }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data, string from = null) { Data = data; From = from; }
        public IDictionary<string, string> Data { get; }
        public string From { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
        public virtual void OnNewToken(string token) { }
        public void PerformMessageReceived(RemoteMessage message) => OnMessageReceived(message);
        public void PerformNewToken(string token) => OnNewToken(token);
    }
}
