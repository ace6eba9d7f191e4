/*
 * Turns an incoming push payload into app behaviour. CreateNotification parses the JSON into a
 * NotificationApiModel. ShowNotification then asks the registered INotificationEventManager to
 * refresh the list, and either opens a modal detail page or forwards a key=value pair taken from
 * ExtraData. The remaining two methods pass registration and configuration calls on to
 * NotificationWebApiService and NotificationUtils.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Valdelor.NotificationSDK.Interfaces;
using Valdelor.NotificationSDK.Models.Response;
using Valdelor.NotificationSDK.Service;
using Valdelor.NotificationSDK.Views;
using Xamarin.Forms;

namespace Valdelor.NotificationSDK.Helpers
{
    public class NotificationHelper
    {
        /// <summary>
        /// The method returns a created notification to application context. 
        /// </summary>
        /// <param name="navigation">Navigation used to open the detail page.</param>
        /// <param name="data">Notification payload as JSON.</param>
        public static async Task CreateNotification(INavigation navigation, string data)
        {
            // Replaces the process-wide Json.NET defaults, so every later JsonConvert call in the
            // app also indents output, ignores reference loops and skips nulls.
            JsonConvert.DefaultSettings =
            () => new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };

            // ShowNotification is async void, so its exceptions are not delivered to this catch;
            // only deserialization and SetBadge errors end here and are dropped.
            try
            {
                NotificationApiModel notification =
                JsonConvert.DeserializeObject<NotificationApiModel>(data);

                // Deserializing JSON such as the literal null gives a null model, and nothing is
                // shown.
                if (notification == null)
                {
                    return;
                }

                ShowNotification(navigation, notification);
                //SetBadge
                SetBadge();


            }
            catch (Exception)
            {

            }
        }

        private static void SetBadge()
        {
        }

        /// <summary>
        /// Shows Notification and Opens Detail Page
        /// </summary>
        private static async void ShowNotification(INavigation navigation, NotificationApiModel notification)
        {
            // Runs before either branch, so the list is refreshed for every shown notification;
            // this needs an INotificationEventManager registered with DependencyService.
            DependencyService.Get<INotificationEventManager>()
                .RefreshNotificationList();

            // ShowPopup 1 opens the detail page modally and ignores ExtraData; any other value
            // opens no page and only looks at ExtraData.
            if (notification.ShowPopup == 1)
            {
                await navigation.PushModalAsync(
                    new NotificationDetailPage(notification, true)
                );
            }
            else
            {
                if (!string.IsNullOrEmpty(notification.ExtraData))
                {
                    string ExtraDataType = string.Empty;
                    string ExtraData = string.Empty;
                    string[] extraDataSplit = notification.ExtraData.Split('=');
                    // Exactly one '=' is required: "URL=Home" gives type "url" and data "Home",
                    // while "a=b=c" or "flag" are ignored.
                    if (extraDataSplit.Length == 2)
                    {
                        ExtraDataType = extraDataSplit[0];
                        // Only the type is lower-cased; the data keeps its original case.
                        ExtraDataType = ExtraDataType.ToLowerInvariant();
                        ExtraData = extraDataSplit[1];

                        DependencyService.Get<INotificationEventManager>()
                            .ReceiveNotificationWithExtraData(
                                ExtraDataType,
                                ExtraData
                        );
                    }
                }
            }
        }

        /// <summary>
        /// Register user call with given parameters
        /// </summary>
        public static async Task RegisterNotificationUser(
            string customerName,
            string customerSurName,
            string customerEmail,
            string customerPhone,
            string refreshedToken
        )
        {

            await NotificationWebApiService.RegisterNotificationUser(
                customerName,
                customerSurName,
                customerEmail,
                customerPhone,
                refreshedToken
            );
        }

        public static async Task<bool> ValidateAndSaveConfig(
            string encryptedApiEndpoint,
            string encryptedApiKey,
            string encryptedConfigVersion,
            string encryptedFromId,
            string encryptedSenderId,
            string encryptedSettingList)
        {
            return await NotificationUtils.ValidateAndSaveConfig(
                encryptedApiEndpoint,
                encryptedApiKey,
                encryptedConfigVersion,
                encryptedFromId,
                encryptedSenderId,
                encryptedSettingList);
        }
    }
}
