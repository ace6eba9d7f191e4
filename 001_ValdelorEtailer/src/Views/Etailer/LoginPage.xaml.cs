/*
 * Lets a user sign in, register, reset a password or continue as a guest, and reports the result
 * to other pages through a "LoginCompleted" message that carries a success flag. LoginAsync checks
 * both fields and encrypts them. It then authenticates through WebApiService, and GetCustomerInfo
 * stores the customer id, fetches and registers the profile, and loads the shopping cart. After
 * that the notification token is saved and guest mode is turned off. Every success path ends in
 * NotifyLoginComleted. Registration started here reports back through a one-shot subscription that
 * forwards only a successful result.
 */
using FFImageLoading.Forms;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Renderers;
using Valdelor.Etailer.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        private ValdelorMobileEtailerCustomerEnum customer;
        private bool IsGuestButtonEnabled;
        /// <summary>
        /// GuestButtonEnabled defaults to false, so the guest option stays hidden unless the caller
        /// asks for it.
        /// </summary>
        public LoginPage(bool GuestButtonEnabled=false)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            customer = App.AppCustomer;
            Title = LocalizationHelper.GetString("Login");     
            IsGuestButtonEnabled = GuestButtonEnabled;
            ContinueAsGuestButtonContainer.IsVisible = IsGuestButtonEnabled;
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, typeof(LoginPage).Name);
        }

        private async void LoginButtonClick(object sender, EventArgs e)
        {
            await LoginAsync();
        }
        /// <summary>
        /// If the user is already registered, for example on coming back from registration, the
        /// page waits 500 ms on the main thread and then reports success. Otherwise it refills the
        /// saved user name and clears the password.
        /// </summary>
        protected override void OnAppearing()
        {
            if (UserHelper.GetInstance.IsRegister)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionPopBack(500);
                });
            }
            else 
            {
                txtUserName.Text = UserHelper.GetInstance.GetUserName();
                txtPassword.Text = string.Empty;
            }

            
        }
        /// <summary>
        /// The subscription is made before the registration page is pushed, so this page is already
        /// listening when that page sends its result.
        /// </summary>
        private async void RegisterButtonClick(object sender, EventArgs e)
        {
            StartLoginAfterRegistrationDelegate();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await DelayedActionAsync(100, new UserRegistrationPage());
            });
        }

        /// <summary>
        /// Waits delay milliseconds and then pushes page onto the Shell navigation stack; the
        /// callers here pass 100 ms.
        /// </summary>
        public async Task DelayedActionAsync(int delay, ContentPage page)
        {
            await Task.Delay(delay);
            await Shell.Current.Navigation.PushAsync(page);
        }

        public async Task DelayedActionPopBack(int delay)
        {
            await Task.Delay(delay);
            NotifyLoginComleted(true);
        }
        async void ForgetPasswordClicked(object sender, EventArgs e)
        {

            Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
            {
                await DelayedActionAsync(100, new ResetPasswordPage());
            });
        }
        /// <summary>
        /// An empty or null field stops with a localized alert before any network call. On a failed
        /// result, failure is broadcast, and the server message is shown only when ShowError is
        /// set. Any exception, including the one GetCustomerInfo throws, unregisters the user,
        /// broadcasts failure and shows the exception message.
        /// </summary>
        private async Task LoginAsync()
        {
            if (string.IsNullOrEmpty(txtUserName.Text))
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("UserNameWarning"), LocalizationHelper.GetString("Ok"));
                return;
            }

            if (string.IsNullOrEmpty(txtPassword.Text))
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("PasswordWarning"), LocalizationHelper.GetString("Ok"));
                return;
            }

            try
            {
                var userName = CryptionHelper.Encrypt(txtUserName.Text.ToString());
                var password = CryptionHelper.Encrypt(txtPassword.Text.ToString());

                var result = await WebApiService.AuthCustomer(userName, password);

                if (result.IsSucceed)
                {
                    var resultData = (CheckUserResponseModel)result.Data;

                    // Registration is marked before the profile is fetched; if the fetch throws,
                    // the catch block undoes it with UnRegisterUser.
                    await UserHelper.GetInstance.SetAsRegistered();

                    await GetCustomerInfo(resultData);

                    var settings = DependencyService.Get<INotificationManager>().GetNotificationSettings();

                    UserHelper.SaveToken(Valdelor.NotificationSDK.Helpers.NotificationUtils.GetCurrentToken(), settings);

                    await UserHelper.GetInstance.DisableGuestUser();

                    NotifyLoginComleted(true);
                }
                else
                {
                    NotifyLoginComleted(false);
                    if (result.ShowError)
                        await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
                }
            }
            catch (Exception ex)
            {
                await UserHelper.GetInstance.UnRegisterUser();
                NotifyLoginComleted(false);
                await DisplayAlert(LocalizationHelper.GetString("Info"), ex.Message, LocalizationHelper.GetString("Ok"));
            }
        }
        /// <summary>
        /// The customer id is stored before the info request, which takes no id argument. A failed
        /// request or a missing customer throws InvalidOperationException with the server message,
        /// which sends LoginAsync down its catch path.
        /// </summary>
        private async Task GetCustomerInfo(CheckUserResponseModel checkUserResponseModel)
        {
            await UserHelper.GetInstance.SetUserCustomerId(checkUserResponseModel.UserID);

            var result = await WebApiService.GetCustomerInfo();

            CustomerModel customerModel = null;

            if (result.IsSucceed)
            {
                customerModel = ((RegisterInfoResponseModel)result.Data).CustomerInfo;
            }

            if (customerModel == null)
                throw new InvalidOperationException(result.Message);

            await UserHelper.GetInstance.RegisterUser
                        (checkUserResponseModel.UserID,
                        customerModel.FirstName,
                        customerModel.LastName,
                        customerModel.Phone,
                        customerModel.Fax,
                        customerModel.Email,
                        customerModel.Username,
                        customerModel.ElitCustomer);

            await ShoppingCartHelper.GetInstance.GetShoppingCart(this, 0,false);

        }
        private void StartLoginAfterRegistrationDelegate()
        {
            // The handler unsubscribes on the first message, so it runs at most once. A true
            // result is forwarded, and a false one is dropped.
            MessagingCenter.Subscribe<UserRegistrationPage, bool>(this, "LoginCompletedAfterRegistration", (sender, args) =>
            {
                MessagingCenter.Unsubscribe<UserRegistrationPage, bool>(this, "LoginCompletedAfterRegistration");
                if (args)
                    NotifyLoginComleted(args);
            }, null);
        }

        /// <summary>
        /// The message is sent for both outcomes. On success the analytics user id is set to the
        /// customer id, and the page is popped without animation only when more than one page is
        /// stacked, so a stack of 2 becomes 1.
        /// </summary>
        private async void NotifyLoginComleted(bool succeeded)
        {
            MessagingCenter.Send<LoginPage, bool>(this, "LoginCompleted", succeeded);

            if (succeeded)
            {
                DependencyService.Get<IFirebaseAnalyticsService>()?.SetUserId(UserHelper.GetInstance.GetUserCustomerId().ToString());
                if (Application.Current.MainPage.Navigation.NavigationStack.Count > 1)
                    await Application.Current.MainPage.Navigation.PopAsync(false);
            }
        }
        /// <summary>
        /// Tracing from the revealed state, where visibleeye is shown: invisibleeye becomes
        /// visible, the password is masked again, and visibleeye is hidden. The next tap reverses
        /// each step.
        /// </summary>
        private async void ShowPasswordClicked(object sender, System.EventArgs e)
        {
            invisibleeye.IsVisible = visibleeye.IsVisible;
            txtPassword.IsPassword = visibleeye.IsVisible;
            visibleeye.IsVisible = !visibleeye.IsVisible;
        }
        private async void ContinueAsGuestButtonClick(object sender, System.EventArgs e)
        {
            // Guest mode skips authentication entirely and reports success straight away.
            await UserHelper.GetInstance.EnableGuestUser();
            NotifyLoginComleted(true);
        }
    }
}
