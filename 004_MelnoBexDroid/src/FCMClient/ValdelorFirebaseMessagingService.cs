/*
 * Receives Firebase Cloud Messaging data messages and token refreshes for the app.
 * OnMessageReceived initializes Xamarin.Forms so DependencyService lookups work inside the
 * service, turns the message's data map into JSON, deserializes that into a NotificationApiModel,
 * hands title, message and raw JSON to the shared INotificationManager, and then posts a local
 * notification on MainActivity's channel. OnNewToken forwards each new registration token to the
 * same manager. Failures at any step are logged under TAG or dropped, never rethrown.
 */
using System;
using System.Linq;
using Android.App;
using Android.Util;
using AndroidX.Core.App;
using Firebase.Messaging;
using Valdelor.Etailer.Interfaces;
using Valdelor.NotificationSDK.Droid.Notification;
using Valdelor.NotificationSDK.Models.Response;
using MelnoBex.Droid;
using Xamarin.Forms;

using Newtonsoft.Json;

namespace FCMClient
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class ValdelorFirebaseMessagingService : FirebaseMessagingService
    {
        const string TAG = "MyFirebaseMsgService";
        public override void OnMessageReceived(RemoteMessage message)
        {
            Log.Debug(TAG, "From: " + message.From);

            try
            {
                Forms.Init(this, null);

                try
                {
                    // Keys of the data map become JSON property names, which Newtonsoft then
                    // matches to NotificationApiModel properties in the next step.
                    string json = JsonConvert.SerializeObject(message.Data.ToDictionary(kvp => kvp.Key, kvp => kvp.Value));

                    try
                    {
                        NotificationApiModel model = JsonConvert.DeserializeObject<NotificationApiModel>(json);

                        try
                        {
                            // A failure inside the manager is caught here so that the local
                            // notification below is still created.
                            DependencyService.Get<INotificationManager>().ReceiveNotification(model.Title, model.Message, json);
                        }
                        catch (Exception ex)
                        {
                            Log.Debug(TAG, "Exception: " + ex.Message);
                        }

                        NotificationFactory.CreateLocalNotification(this, typeof(MainActivity), MainActivity.CHANNEL_ID, model);
                    }
                    catch (Exception ex)
                    {
                        Log.Debug(TAG, "Exception: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    Log.Debug(TAG, "Exception: " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                Log.Debug(TAG, "Exception: " + ex.Message);
            }
        }
        public override void OnNewToken(string token)
        {
            base.OnNewToken(token);

            Log.Debug(TAG, "Update Token: " + token);

            SendRegistrationToServer(token);
        }
        void SendRegistrationToServer(string token)
        {
            try
            {
                // Any exception from the manager, including a failed lookup, is silently
                // discarded, so a token refresh never crashes the service.
                DependencyService.Get<INotificationManager>().ReceiveToken(token);
            }
            catch
            {

            }
        }
    }
}
