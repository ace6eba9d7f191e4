/*
 * Forwards analytics calls from shared Xamarin.Forms code to Firebase Analytics on Android, and
 * the assembly Dependency attribute lets DependencyService resolve it through its interface. Each
 * method gets the Firebase instance from the current activity's application context on every call,
 * so no state is kept between calls. Parameters are packed as strings into an Android Bundle, and
 * most methods skip logging when a required argument is blank.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Firebase.Analytics;
using Valdelor.Etailer.Interfaces;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(MelnoBex.Droid.Helper.FirebaseAnalyticsService))]
namespace MelnoBex.Droid.Helper
{
    public class FirebaseAnalyticsService : IFirebaseAnalyticsService
    {
        public void LogEvent(string eventId)
        {
            if (!string.IsNullOrWhiteSpace(eventId))
            {
                var mFirebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);
                mFirebaseAnalytics.LogEvent(eventId, null);
            }
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            // All three arguments must be non-blank, and if any one is missing the whole event is
            // dropped rather than logged without its parameter.
            if (!string.IsNullOrWhiteSpace(eventId) && !string.IsNullOrWhiteSpace(paramName) && !string.IsNullOrWhiteSpace(value))
            {
                var mFirebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);
                var bundle = new Bundle();
                bundle.PutString(paramName, value);
                mFirebaseAnalytics.LogEvent(eventId, bundle);
            }
        }

        /// <summary>
        /// A null or empty dictionary drops the event, so an event without parameters has to use
        /// the single-argument overload.
        /// </summary>
        public void LogEvent(string eventId, IDictionary<object, object> parameters)
        {
            if (!string.IsNullOrWhiteSpace(eventId) && parameters != null && parameters.Any())
            {
                var mFirebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);
                var bundle = new Bundle();

                foreach (var pair in parameters)
                {
                    // Keys and values are stored through ToString, so numbers arrive as strings,
                    // and a null value throws here. Keys 1 and "1" both become "1", and the one
                    // enumerated later overwrites the earlier one in the Bundle.
                    bundle.PutString(pair.Key.ToString(), pair.Value.ToString());
                }

                mFirebaseAnalytics.LogEvent(eventId, bundle);
            }
        }

        public void SetUserId(string userId)
        {
            // Unlike the other methods this has no blank check, so any userId, including null or
            // empty, is passed straight to Firebase.
            var mFirebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);
            mFirebaseAnalytics.SetUserId(userId);
        }

        public void SetCurrentScreen(string screenName, string screenClass)
        {
            if (!string.IsNullOrWhiteSpace(screenName) && !string.IsNullOrWhiteSpace(screenClass))
            {
                var mFirebaseAnalytics = FirebaseAnalytics.GetInstance(CrossCurrentActivity.Current.AppContext);
                var bundle = new Bundle();
                bundle.PutString(ParameterName.ScreenName, screenName);
                bundle.PutString(ParameterName.ScreenClass, screenClass);
                // Screen tracking is sent as the standard screen view event, carrying the name and
                // class as its parameters.
                mFirebaseAnalytics.LogEvent(EventName.ScreenView, bundle);
            }
        }
    }
}
