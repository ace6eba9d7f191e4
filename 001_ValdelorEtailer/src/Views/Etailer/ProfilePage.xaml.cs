/*
 * Account page that reflects the user's registration state and routes to account features. Each
 * time the page appears, it refreshes the elite flag from the web API for registered users, then
 * shows or hides menu rows by their ClassId and feature flags; the version label is written only
 * on the first appearance. Taps on menu rows are routed by ClassId to pushed pages. Login listens
 * for a LoginPage message before the page is pushed, and logout asks for confirmation and then
 * clears the user. Both paths, and the theme toggle, end by restarting the app shell.
 */
using System;
using System.Linq;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using System.Threading.Tasks;
using Valdelor.Etailer.Models.Response;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Valdelor.NotificationSDK.Views;
using Rg.Plugins.Popup.Services;
using Plugin.Multilingual;
using Valdelor.Etailer.Themes;
namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Set false at the end of the first OnAppearing, so the version summary is written once
        /// per page instance.
        /// </summary>
        bool FirstLoad = true;

        public ProfilePage()
        {
            InitializeComponent();
            Title = string.Empty;
            NavigationPage.SetBackButtonTitle(this, "");

            // With the null-conditional call, nothing is logged when no analytics implementation
            // is registered.
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(this.GetType().Name, this.GetType().Name);
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            await Task.Yield();// To avoid exception from xf view controller

            // Awaited before SetMenuItemVisibility, which calls SetUserSummary, so IsEliteMember
            // reads the refreshed status.
            await GetCustomerInfo();

            #region Set CustomerMenu Visibility
            SetMenuItemVisibility();
            #endregion

            #region Show Summary
            // FirstLoad is cleared after this check whatever its value, so later appearances skip
            // the summary.
            if (FirstLoad)
            {
                SetVersionSummary();
            }
            FirstLoad = false;
            #endregion
        }
        async Task GetCustomerInfo()
        {
            // Unregistered users skip the request, and their stored elite status is left as it
            // was.
            if (UserHelper.GetInstance.IsRegister)
            {
                var response = await WebApiService.GetCustomerInfo();

                CustomerModel customerModel = null;
                // A failed response and a missing CustomerInfo both fall through to
                // SetUserEliteStatus(false), so an error shows the user as non-elite.
                if (response.IsSucceed)
                {
                    // An explicit cast, so Data of any other type throws InvalidCastException.
                    var data = (RegisterInfoResponseModel)response.Data;
                    customerModel = data.CustomerInfo;
                }
                if (customerModel != null)
                {
                    await UserHelper.GetInstance.SetUserEliteStatus(customerModel.ElitCustomer);
                }
                else
                {
                    await UserHelper.GetInstance.SetUserEliteStatus(false);
                }
            }
        }
        void SetVersionSummary()
        {
            // Track has Xamarin.Essentials record the running version before CurrentVersion and
            // CurrentBuild are read.
            VersionTracking.Track();

            var version = VersionTracking.CurrentVersion;
            var currentBuild = VersionTracking.CurrentBuild;
            // For example, version 1.2 and build 34 give "V:1.2 B:34".
            txtTrackVersion.Text = "V:" + version + " B:" + currentBuild;

        }
        /// <summary>
        /// Only direct children of CustomerContainer and MainContainer are matched by ClassId.
        /// Registered users see CustomerSpecial rows and not UnregistredUser rows; unregistered
        /// users get the reverse. UnderConstruction rows are hidden in both branches.
        /// </summary>
        void SetMenuItemVisibility()
        {
            if (UserHelper.GetInstance.IsRegister)
            {
                SetUserSummary();
                foreach (var x in CustomerContainer.Children.Where(x => x.ClassId == "CustomerSpecial"))
                {
                    x.IsVisible = true;
                }

                foreach (var x in CustomerContainer.Children.Where(x => x.ClassId == "UnregistredUser"))
                {
                    x.IsVisible = false;
                }

                foreach (var x in MainContainer.Children.Where(x => x.ClassId == "CustomerSpecial"))
                {
                    x.IsVisible = true;
                }

                foreach (var x in MainContainer.Children.Where(x => x.ClassId == "UnregistredUser"))
                {
                    x.IsVisible = false;
                }
                foreach (var x in MainContainer.Children.Where(x => x.ClassId == "UnderConstruction"))
                {
                    x.IsVisible = false;
                }
            }
            else
            {
                foreach (var x in CustomerContainer.Children.Where(x => x.ClassId == "CustomerSpecial"))
                {
                    x.IsVisible = false;
                }

                foreach (var x in CustomerContainer.Children.Where(x => x.ClassId == "UnregistredUser"))
                {
                    x.IsVisible = true;
                }

                foreach (var x in MainContainer.Children.Where(x => x.ClassId == "CustomerSpecial"))
                {
                    x.IsVisible = false;
                }

                foreach (var x in MainContainer.Children.Where(x => x.ClassId == "UnregistredUser"))
                {
                    x.IsVisible = true;
                }
                foreach (var x in MainContainer.Children.Where(x => x.ClassId == "UnderConstruction"))
                {
                    x.IsVisible = false;
                }
            }
            // Each flag only moves its view one way (shown, or hidden for the help menu). When a
            // flag does not apply, the view keeps the visibility it already had.
            if (ConstantHelper.IsMultiLanguageEnabled)
            {
                pvChangeLanguage.IsVisible = true;
            }
            if (ConstantHelper.IsPushNotificationEnabled)
            {
                pvNotifications.IsVisible = true;
            }
            if (ConstantHelper.ShowAboutPage)
            {
                AboutPage_Container.IsVisible = true;
            }
            if (!ConstantHelper.ShowTutorialPage)
            {
                HelpMenu_Container.IsVisible = false;
            }
        }

        private async void MenuItemClick(object sender, EventArgs e)
        {
            // Only StackLayout senders are handled; other senders return at once, and an unknown
            // ClassId falls to the empty default.
            var clickedItem = sender as StackLayout;
            if (clickedItem == null)
                return;
            switch (clickedItem.ClassId)
            {

                case "customer_login":
                    // The subscription is made before the push so the LoginPage result is caught
                    // when it arrives.
                    StartLoginDelegate();
                    await Shell.Current.Navigation.PushAsync(new LoginPage(false));
                    break;
                case "order_history":
                    await Shell.Current.Navigation.PushAsync(new OrdersPage());
                    break;
                case "customer_process":
                    await Shell.Current.Navigation.PushAsync(new UserRegistrationPage());
                    break;
                case "change_password":
                    await Shell.Current.Navigation.PushAsync(new ChangePasswordPage());
                    break;
                case "change_zone":
                    await Shell.Current.Navigation.PushAsync(new PreDeliveryZonePage());
                    break;
                case "local_capacity":
                    await Shell.Current.Navigation.PushAsync(new DeliveryTimeSummaryPage(true));
                    break;
                case "address_list":
                    await Shell.Current.Navigation.PushAsync(new CustomerAddressPage());
                    break;
                case "contactForm":
                    await Shell.Current.Navigation.PushAsync(new ContactFormPage());
                    break;
                case "shoppinglist_List":
                    await Shell.Current.Navigation.PushAsync(new ShoppingListPage());
                    break;
                case "HelpMenu":
                    // The tutorial opens modally; all other destinations are pushed onto the Shell
                    // navigation stack.
                    await Shell.Current.Navigation.PushModalAsync(new TutorialPage(false));
                    break;
                case "Notifications":
                    await Shell.Current.Navigation.PushAsync(new NotificationListViewPage(TranslateExtension.CI));
                    break;
                case "change_language":
                    await Shell.Current.Navigation.PushAsync(new ChangeAppLanguagePage());
                    break;
                case "About":
                    await Shell.Current.Navigation.PushAsync(new AboutPage());
                    break;
                default:
                    break;
            }
        }

        private async void LogoutCliked(object sender, EventArgs e)
        {
            await ExitAsync();
        }
        void StartLoginDelegate()
        {
#pragma warning disable 0618
            // Warning 0618 is suppressed around these obsolete-marked MessagingCenter calls. The
            // handler unsubscribes itself on its first message, so each login tap handles exactly
            // one result, and a false result only removes the subscription.
            MessagingCenter.Subscribe<LoginPage, bool>(this, "LoginCompleted", (sender, args) =>
            {
                MessagingCenter.Unsubscribe<LoginPage, bool>(this, "LoginCompleted");
                if (args)
                {
                    // The UI refresh and shell restart are marshalled to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetUserSummary();
                        SetMenuItemVisibility();
                        // Reloads the cart for the newly logged-in user before the shell is
                        // rebuilt.
                        Helpers.ShoppingCartHelper.GetInstance.GetShoppingCart(this);
                        Utils.StartAppShell();
                    });
                }
            });
#pragma warning restore 0618
        }
        void SetUserSummary()
        {
            // Elite members get the elite icon and a parenthesised localized label; other users
            // get the default icon with the label hidden and emptied.
            if (UserHelper.GetInstance.IsEliteMember())
            {
                UserIcon.Source = ImageSource.FromFile("elite_icon");

                // TryGetValue leaves iconColor null when the key is absent, and the unboxing cast
                // then throws. Both theme dictionaries therefore need these color keys.
                Application.Current.Resources.TryGetValue("EliteUserIconColor", out var iconColor);
                var color = (Color)iconColor;

                UserIconName.IsVisible = true;
                UserIconName.Text = "(" + LocalizationHelper.GetString("ElitCustomerIconName") + ")";
            }
            else
            {
                UserIcon.Source = ImageSource.FromFile("profile_user");

                Application.Current.Resources.TryGetValue("MainColor", out var iconColor);
                var color = (Color)iconColor;

                UserIconName.IsVisible = false;
                UserIconName.Text = "";
            }
            // Name and email are refreshed in both branches.
            UserName.Text = UserHelper.GetInstance.GetFullName();
            UserEmail.Text = UserHelper.GetInstance.GetUserName();
        }

        async Task ExitAsync()
        {
            // DisplayAlert returns true only when the accept button ("Yes") is chosen; "No" leaves
            // the session untouched.
            if (await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("AreYouSureToLogout"), LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No")))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The analytics user id is cleared first. UnRegisterUser is awaited so the
                    // cart reload and token save run after it completes.
                    DependencyService.Get<IFirebaseAnalyticsService>()?.SetUserId(string.Empty);
                    await UserHelper.GetInstance.UnRegisterUser();

                    ShoppingCartHelper.GetInstance.GetShoppingCart(this);

                    var setting = DependencyService.Get<INotificationManager>().GetNotificationSettings();
                    // Stores the current notification token together with the device's
                    // notification settings.
                    UserHelper.SaveToken(Valdelor.NotificationSDK.Helpers.NotificationUtils.GetCurrentToken(), setting);

                    // Rebuilds the shell so every page reflects the logged-out state.
                    Utils.StartAppShell();
                });
            }
        }

        void themeButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // An unset or false preference switches to DornetecTheme and stores true; true
            // switches to TeldeVioTheme and stores false, so each click alternates.
            var isDornetecTheme = Utils.GetBoolPreferences("ThemeSwitchBool");
            if (isDornetecTheme == false)
            {
                // Clearing first leaves the new theme as the only merged dictionary, so no keys
                // from the old theme remain.
                Application.Current.Resources.MergedDictionaries.Clear();
                Application.Current.Resources.MergedDictionaries.Add(new DornetecTheme());
                Utils.SaveBoolPreferences("ThemeSwitchBool", true);
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Clear();
                Application.Current.Resources.MergedDictionaries.Add(new TeldeVioTheme());
                Utils.SaveBoolPreferences("ThemeSwitchBool", false);
            }
            // Restarting the shell lets pages be rebuilt with the new theme resources.
            Utils.StartAppShell();
        }
    }
}
