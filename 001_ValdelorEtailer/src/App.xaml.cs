/*
 * Boots the app for whichever customer build it was started with, then reacts to push
 * notifications and app links. The constructor records the customer, applies language, theme and
 * notification setup, and then picks the first page. The first page depends on network access and
 * on any pending order number kept in preferences. Notification events and incoming links both
 * lead to pages pushed onto the current Shell navigation stack, and some of them are keyed by
 * numeric ids parsed from strings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Threading.Tasks;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Themes;
using Valdelor.Etailer.Views.Etailer;
using Valdelor.NotificationSDK.Helpers;
using Valdelor.NotificationSDK.Interfaces;
using Plugin.InputKit.Shared.Controls;
using Scandit.BarcodePicker.Unified;
using Xamarin.Essentials;
using Xamarin.Forms;
using TranslateExtension = Valdelor.Etailer.Helpers.TranslateExtension;

namespace Valdelor.Etailer
{
    public partial class App : Application
    {
        private static string appKey = "Test";
        /// <summary>
        /// Static so that the theme and notification switches, and any other code, can read which
        /// customer this build serves. The constructor overwrites it before anything else runs.
        /// </summary>
        public static ValdelorMobileEtailerCustomerEnum AppCustomer = ValdelorMobileEtailerCustomerEnum.Default;
        public App(ValdelorMobileEtailerCustomerEnum customer, string notificationData)
        {
            // Must be set first, because SetCustomerTheme and StartCustomerNotificationService
            // both switch on AppCustomer.
            AppCustomer = customer;
            ConstantHelper.SetCustomer();
            // The handler is added to the process-wide ServicePointManager and accepts a
            // certificate only when there are no SSL policy errors. Each construction of App adds
            // another handler.
            ServicePointManager.ServerCertificateValidationCallback += (message, cert, chain, errors) =>
            {
                return errors == SslPolicyErrors.None;
            };
            InitializeComponent();
            SetDisplayLanguages();
            // Runs after InitializeComponent, because it clears the merged dictionaries that the
            // XAML may have loaded and replaces them with the customer theme.
            SetCustomerTheme();
           
            
            StartCustomerNotificationService(notificationData);

            // A one-time migration guarded by its own flag, so later launches skip the transfer.
            if (!UserHelper.GetInstance.RegistrationKeyTransferred())
            {
                UserHelper.GetInstance.TransferRegistrationKey();
            }

            // The startup page is chosen in priority order. No network gives NoConnectionPage. A
            // stored order number resumes WaitingForPaymentPage for that order. Otherwise the
            // normal start runs.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                MainPage = new NoConnectionPage(false);
            }
            else
            {
                if (!string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.GarantiOrderNumber)))
                {
                    MainPage = new NavigationPage(new WaitingForPaymentPage(Utils.GetStringPreferences(Constants.GarantiOrderNumber)));    
                }
                else
                {
                    Utils.StartTheApp();
                }
            }
        }

        private void SetDisplayLanguages()
        {
            // A culture the user saved earlier wins. Only when none is stored does LanguageHelper
            // choose the languages.
            if (!string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.keyLanguageCulture)))
            {
                TranslateExtension.setAppResourse(Utils.GetStringPreferences(Constants.keyLanguageCulture));
            }
            else
            {
                LanguageHelper.SetLanguages();
            }
        }

        private void StartCustomerNotificationService(string notificationData)
        {
            // Only these four customers get push notifications. Every other value, Default
            // included, falls through and sets nothing up.
            switch (AppCustomer)
            {
                case ValdelorMobileEtailerCustomerEnum.TeldeVio:
                case ValdelorMobileEtailerCustomerEnum.Dornetec:
                case ValdelorMobileEtailerCustomerEnum.Lornetia:
                case ValdelorMobileEtailerCustomerEnum.Zenralia:
                    SetPushNotificationService(notificationData);
                    break;
            }
        }

        //Notification
        private void SetPushNotificationService(string notificationData)
        {
            // A token is saved only when none is registered yet, using the settings reported by
            // the platform notification manager.
            if (!NotificationUtils.IsTokenRegister())
            {
                NotificationSettingsModel configurationModel = DependencyService.Get<INotificationManager>().GetNotificationSettings();
                UserHelper.SaveToken(NotificationUtils.GetCurrentToken(), configurationModel);
            }

            // Handlers are attached in the same block as Initialize, so they are subscribed only
            // while the manager reports itself uninitialized.
            if (!DependencyService.Get<INotificationManager>().Initialized)
            {
                DependencyService.Get<INotificationManager>().Initialize();
                DependencyService.Get<INotificationManager>().NotificationReceived += NotificationReceived;
                DependencyService.Get<INotificationManager>().OnTokenRefreshed += TokenRefreshed;
                DependencyService.Get<INotificationEventManager>().NotificationReceivedWithExtraData += NotificationReceivedWithExtraData;
            }
            // Stored on every call, including a null or empty value, so any earlier background
            // payload is replaced.
            Utils.SaveStringPreferences(Constants.keyNotificationReceivedOnBackground, notificationData);
        }

        public void NotificationReceivedWithExtraData(object sender, NotificationExtraArgs e)
        {
            NavigateToNotificationExtra(e.ExtraDataType, e.ExtraData);
        }

        public void TokenRefreshed(object sender, NotificationEventArgs e)
        {
            SaveToken(e.Token, e.Settings);
        }

        public void NotificationReceived(object sender, NotificationEventArgs e)
        {
            NotificationReceived(e.Title, e.Message, e.Data);
        }

        /// <summary>
        /// Matching is case-sensitive and extraDataType must not be null. Unknown types, ids that
        /// fail int.TryParse, blank search text and unknown categories all end without navigating.
        /// As an async void method, its callers cannot await it or catch its exceptions.
        /// </summary>
        public static async void NavigateToNotificationExtra(string extraDataType, string extraData)
        {
            if (extraDataType.Equals("product"))
            {
                if (int.TryParse(extraData, out int productId))
                {
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(productId));
                }
            }
            else if (extraDataType.Equals("category"))
            {
                if (int.TryParse(extraData, out int categoryId))
                {
                    // The category is looked up first, so a numeric id with no matching category
                    // opens nothing.
                    var category = await CategoryHelper.GetInstance.GetCategoryById(categoryId);
                    if (category != null)
                    {
                        await Shell.Current.Navigation.PushAsync(new ProductListPage(category));
                    }
                }
            }
            else if (extraDataType.Equals("search"))
            {
                if (!string.IsNullOrWhiteSpace(extraData))
                {
                    await Shell.Current.Navigation.PushAsync(new ProductListPage(extraData));
                }
            }
            else if (extraDataType.Equals("manufacturer"))
            {
                if (int.TryParse(extraData, out int manufacturerId))
                {
                    var list = new List<int> { manufacturerId };
                    // An empty search term combined with a single-item manufacturer list opens a
                    // product list filtered to that manufacturer. For example, extraData "17"
                    // becomes the list [17].
                    await Shell.Current.Navigation.PushAsync(new ProductListPage("", list));
                }
            }
        }

        private void NotificationReceived(string title, string message, string data)
        {
            // Moved onto the main thread because the notification event may arrive on another
            // thread. The notification is dropped if no Shell exists yet.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Shell.Current != null)
                {
                    await NotificationHelper.CreateNotification(Shell.Current.Navigation, data);
                }
            });
        }

        private void SaveToken(string RefreshedToken, NotificationSettingsModel settings)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The user is registered under the refreshed token only when the encrypted
                // configuration in the settings passes validation and is saved.
                if (await NotificationHelper.ValidateAndSaveConfig(settings.EncryptedApiEndpoint, settings.EncryptedApiKey, settings.EncryptedConfigVersion, settings.EncryptedFromId, settings.EncryptedSenderId, settings.EncryptedSettingList))
                {
                    // Name, surname, email and phone come from the stored customer preferences.
                    // Any of them may be empty if the customer never saved one.
                    string firstName = Utils.GetStringPreferences(Constants.keyCustomerName);
                    string lastName = Utils.GetStringPreferences(Constants.keyCustomerSurName);
                    string email = Utils.GetStringPreferences(Constants.keyCustomerEmail);
                    string phone = Utils.GetStringPreferences(Constants.keyCustomerPhone);

                    await NotificationHelper.RegisterNotificationUser(firstName, lastName, email, phone, RefreshedToken);
                }
            });
        }

        private void SetCustomerTheme()
        {
            switch (AppCustomer)
            {
                // Each case replaces all merged dictionaries with exactly one theme. FenreVio
                // shares DefaultTheme, and Ralderel maps to ZenvobexGidaTheme. Values without a
                // case keep the dictionaries that the XAML loaded.
                case ValdelorMobileEtailerCustomerEnum.Default:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new DefaultTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.FenreVio:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new DefaultTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.TeldeVio:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new TeldeVioTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.Ralderel:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new ZenvobexGidaTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.Dornetec:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new DornetecTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.Zalmera:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new ZalmeraTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.Lornetia:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new LornetiaTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.Beltato:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new BeltatoTheme());
                    break;
                case ValdelorMobileEtailerCustomerEnum.Zenralia:
                    Resources.MergedDictionaries.Clear();
                    Resources.MergedDictionaries.Add(new ZenraliaTheme());
                    break;
                default:
                    break;
            }

            // Needs the active resources to contain a "MainColor" entry holding a Color. The
            // unboxing cast requires that value type, and a missing key would leave the value
            // null.
            Application.Current.Resources.TryGetValue("MainColor", out object mainColorValue);
            Color mainColor = (Color)mainColorValue;
            SelectionView.GlobalSetting.BorderColor = mainColor;
            SelectionView.GlobalSetting.TextColor = mainColor;
        }

        protected override async void OnStart()
        {
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // OnResume sends "CheckOrder" only while an order number is still stored, so
            // subscribers re-check the pending payment.
            if (!string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.GarantiOrderNumber)))
            {
                MessagingCenter.Send<object>(this, "CheckOrder");
            }
        }

        private async void InitSettings()
        {
            var picker = ScanditService.BarcodePicker;
            var scanSettings = picker.GetDefaultScanSettings();
            var symbologies = new Symbology[] { Symbology.Qr, Symbology.Ean13, Symbology.Upce, Symbology.Ean8, Symbology.Upca, Symbology.DataMatrix, Symbology.Code128 };

            foreach (var symbology in symbologies)
            {
                scanSettings.EnableSymbology(symbology, true);
            }

            await picker.ApplySettingsAsync(scanSettings);
        }

        protected override async void OnAppLinkRequestReceived(Uri uri)
        {
            try
            {
                var restUrl = ConstantHelper.RestUrl;
                // The link is lowercased before the ordinal prefix test. A link is handled only if
                // its lowercased form starts with RestUrl exactly as stored.
                if (!uri.ToString().ToLowerInvariant().StartsWith(restUrl, StringComparison.Ordinal))
                {
                    return;
                }

                // Example: a link of RestUrl followed by "product?P=42" is reduced to
                // "product?P=42". The split on '?' gives ["product", "P=42"], so pNoPart is "42".
                // A link without '?' gives a single part and is ignored.
                var uriPart = uri.ToString().Replace(restUrl, string.Empty).Trim().Split('?');
                if (uriPart.Length >= 2)
                {
                    var pNoPart = uriPart[1].Replace("P=", string.Empty);
                    if (!string.IsNullOrEmpty(pNoPart))
                    {
                        // If the text after "P=" is not a number, Convert.ToInt32 throws. The
                        // empty catch swallows the error, and execution continues to the base
                        // call.
                        int productId = Convert.ToInt32(pNoPart);
                        // The push is delayed by 1750 ms when a splash screen page is configured
                        // and by 750 ms otherwise. It is skipped if no Shell exists by then.
                        if (ConstantHelper.ShowSplashScreenPage)
                        {
                            await Task.Delay(1750);
                        }
                        else
                        {
                            await Task.Delay(750);
                        }
                        if (Shell.Current != null)
                            await Shell.Current.Navigation.PushAsync(new ProductDetailPage(productId));
                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached after every handled or failed link. The early return for a non-matching
            // prefix skips it.
            base.OnAppLinkRequestReceived(uri);
        }
    }
}
