/*
 * Analytics calls that log events by id alone, with one named parameter or with a parameter
 * dictionary, and set the user id and current screen.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Interfaces
{
    public interface IFirebaseAnalyticsService
    {
        void LogEvent(string eventId);
        void LogEvent(string eventId, string paramName, string value);
        void LogEvent(string eventId, IDictionary<object, object> parameters);
        void SetUserId(string userId);
        void SetCurrentScreen(string screenName, string screenClass);
    }
}
