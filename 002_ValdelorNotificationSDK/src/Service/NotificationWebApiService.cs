/*
 * Builds the requests for the notification server's actions and sends each through Post. Post
 * joins the stored endpoint with the action name, sends the body, and wraps the outcome in a
 * NotificationServiceResponse. Registration sends a form-encoded body, and on success it stores
 * the new token and sets the registered flag. The other calls send JSON built by NewRequest from
 * the stored API key, the from ID and the current token.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valdelor.NotificationSDK.Helpers;
using Valdelor.NotificationSDK.Models.Request;
using Valdelor.NotificationSDK.Models.Response;
using Xamarin.Essentials;
using static Valdelor.NotificationSDK.Enums.Enums;

namespace Valdelor.NotificationSDK.Service
{
    /// <summary>
    /// Result of a notification server call; Data holds a NotificationResponseModel on success.
    /// </summary>
    public class NotificationServiceResponse
    {
        public NotificationServiceResponse(bool isSucceed, object data, string message = "")
        {
            IsSucceed = isSucceed;
            Data = data;
            Message = message;
        }
        public bool IsSucceed { get; set; }
        /// <summary>
        /// Typed as object. Post stores a NotificationResponseModel here on success and null on
        /// failure, so callers have to cast it.
        /// </summary>
        public object Data { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Calls the notification server at the endpoint and with the key of the stored config
    /// (NotificationUtils.ValidateAndSaveConfig); without a stored config every call fails.
    /// </summary>
    public static class NotificationWebApiService
    {
        /// <summary>
        /// A single HttpClient is shared by every call.
        /// </summary>
        static readonly HttpClient httpClient = new HttpClient();

        public static async Task<NotificationServiceResponse> RegisterNotificationUser(string customerName, string customerSurName, string customerEmail, string customerPhone, string refreshedToken)
        {
            // OldPushToken is the token stored now and PushToken the new one, so the request
            // carries both.
            var request = new RegisterRequestModel
            {
                ApiKey = NotificationUtils.GetStringPreferences(LibraryConstants.keyConfigApiKey),
                FromID = NotificationUtils.GetStringPreferences(LibraryConstants.keyConfigFromId),
                Device = DeviceInfo.Name,
                OSVersion = DeviceInfo.VersionString,
                PushToken = refreshedToken,
                OldPushToken = NotificationUtils.GetCurrentToken(),
                DeviceModel = DeviceInfo.Model,
                OS = (DeviceInfo.Platform == DevicePlatform.iOS ? OS.IOS : OS.ANDROID).ToString(),
                SDKVersion = typeof(NotificationWebApiService).Assembly.GetName().Version.ToString(),
                AppVersion = AppInfo.VersionString,
                CustomerName = customerName,
                CustomerSurname = customerSurName,
                CustomerEmail = customerEmail,
                CustomerTel = customerPhone
            };
            // FormUrlEncodedContent takes only string pairs, so each property value is turned into
            // a string first.
            var form = NotificationUtils.ConvertFromObjectToDictionary(request).ToDictionary(p => p.Key, p => NotificationUtils.getString(p.Value));
            var result = await Post("RegisterDevice", new FormUrlEncodedContent(form));
            if (result.IsSucceed)
            {
                // The token is stored only after success, so after a failed call the old token is
                // sent again as OldPushToken next time.
                await NotificationUtils.SaveStringPreferences(LibraryConstants.keyCurrentPushToken, refreshedToken);
                await NotificationUtils.SaveBoolPreferences(LibraryConstants.IsTokenRegister, true);
            }
            return result;
        }

        public static Task<NotificationServiceResponse> GetAllNotifications(bool includeExpired)
        {
            return Post("GetNotifications", Json(JObject.FromObject(NewRequest(includeExpired))));
        }

        public static Task<NotificationServiceResponse> GetUnreadNotificationCount(bool includeExpired)
        {
            return Post("GetUnreadNotificationCount", Json(JObject.FromObject(NewRequest(includeExpired))));
        }

        public static Task<NotificationServiceResponse> SetPushIsRead(string id, EventType eventType)
        {
            var request = NewRequest(false);
            request.MessageId = id;
            var body = JObject.FromObject(request);
            // The event type goes into the serialized body as its integer value under the key
            // "et".
            body.Add("et", (int)eventType);
            return Post("SetEvent", Json(body));
        }

        static NotificationRequestModel NewRequest(bool includeExpired) => new NotificationRequestModel
        {
            ApiKey = NotificationUtils.GetStringPreferences(LibraryConstants.keyConfigApiKey),
            FromID = NotificationUtils.GetStringPreferences(LibraryConstants.keyConfigFromId),
            PushToken = NotificationUtils.GetCurrentToken(),
            IncludeExpired = includeExpired
        };

        /// <summary>
        /// Compact UTF-8 JSON, sent as application/json.
        /// </summary>
        static HttpContent Json(JObject body) => new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json");

        static async Task<NotificationServiceResponse> Post(string action, HttpContent content)
        {
            try
            {
                var endpoint = NotificationUtils.GetStringPreferences(LibraryConstants.keyConfigApiEndpoint);
                // TrimEnd gives exactly one slash between the parts, so both "base/" and "base"
                // become "base/GetNotifications". A malformed endpoint makes new Uri throw, and
                // the catch below handles it.
                var response = await httpClient.PostAsync(new Uri(endpoint.TrimEnd('/') + "/" + action), content);
                var text = await response.Content.ReadAsStringAsync();
                // On an error status the response body becomes Message and Data stays null.
                if (!response.IsSuccessStatusCode)
                    return new NotificationServiceResponse(false, null, text);
                // Every action's reply is read as a NotificationResponseModel, including the count
                // and event calls.
                return new NotificationServiceResponse(true, JsonConvert.DeserializeObject<NotificationResponseModel>(text));
            }
            catch (Exception ex)
            {
                // The exception is logged with the action name and then returned as a failed
                // result with the exception's message, not thrown to the caller.
                await NotificationUtils.ExLog(ex, action);
                return new NotificationServiceResponse(false, null, ex.Message);
            }
        }
    }
}
