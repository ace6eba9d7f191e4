/*
 * Drives a forgot-password screen. On construction it fetches password recovery settings from the
 * web API and then enables the submit button. If that fetch fails, the defaults with SMS
 * validation off are kept. Submitting validates the email entry, then either requests the reset
 * directly or first sends an SMS, opens a modal verification page and requests the reset once that
 * page reports success through MessagingCenter. A reset response with code 1 hides the form and
 * shows the result frame with an animation, and other outcomes show an alert.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Plugin.Multilingual;
using System;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Localization = Valdelor.Etailer.Helpers.LocalizationHelper;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPasswordPage : ContentPage
    {
        private bool FirstLoad = true;
        /// <summary>
        /// These defaults apply until the settings call succeeds, so a submission made under them
        /// goes straight to the reset request without the SMS step.
        /// </summary>
        PasswordRecoverySettingsResponseModel passwordRecoverySettings = new PasswordRecoverySettingsResponseModel()
        {
            SmsValidationEnable = false,
            SmsValidityTime = 0
        };
        public ResetPasswordPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("ForgotPassword");

            // This call is not awaited, so the constructor returns while the settings are still
            // loading.
            GetPaswordRecoverySettings();
        }

        private async void GetPaswordRecoverySettings()
        {
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
            await GetPaswordRecoverySettingsAsync();
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
        }

        private async Task GetPaswordRecoverySettingsAsync()
        {
            TaskResponse t = await WebApiService.PaswordRecoverySettings();
            if (t.IsSucceed)
            {
                passwordRecoverySettings = (PasswordRecoverySettingsResponseModel)t.Data;
            }
            // The button is enabled whether or not the fetch succeeded, so after a failure the SMS
            // step stays off.
            SubmitButton.IsEnabled = true;
        }

        private async void SendButtonClick(object sender, EventArgs e)
        {
            // Nothing is sent unless the email entry's validation extension returns true.
            if (await EmailEntry.EmailValidation())
            {
                if (passwordRecoverySettings.SmsValidationEnable)
                {
                    await SendSmsForPaswordRecovery();
                }
                else
                {
                    await ResetCustomerPassword();
                }
            }
        }

        private async void CheckSms(Models.Response.PasswordRecoverySmsResponseModel responseModel)
        {
            // Subscribing before the modal is pushed means the result cannot arrive before a
            // handler exists. The handler unsubscribes on its first message, so each CheckSms call
            // starts with a single fresh handler. A false result leaves the page unchanged.
            MessagingCenter.Subscribe<CheckSmsValidationPage, bool>(this, "IsSuccess", ((sender, args) =>
            {
                MessagingCenter.Unsubscribe<CheckSmsValidationPage, bool>(this, "IsSuccess");
                if (args == true)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await ResetCustomerPassword();
                    });
                }
            }));
            // The verification page gets the loaded SMS settings, the CustomerGuid returned by the
            // SMS request, the entered email and the "ForgotPassword" key.
            await Shell.Current.Navigation.PushModalAsync(new CheckSmsValidationPage(new SmsSettingsModel()
            {
                SmsValidationEnable = passwordRecoverySettings.SmsValidationEnable,
                CustomerGuid = responseModel.CustomerGuid,
                SmsValidityTime = passwordRecoverySettings.SmsValidityTime,
                Email = EmailEntry.Text
            }, "ForgotPassword"));
        }

        private async Task ResetCustomerPassword()
        {
            try
            {
                TaskResponse t = await WebApiService.PasswordRecovery(EmailEntry.Text);
                if (t.IsSucceed)
                {
                    ResponseInfoModel model = (ResponseInfoModel)t.Data;
                    // Only code 1 counts as success, and any other code shows the server's message
                    // instead.
                    if (model.Code == 1)
                    {
                        EmailEntry.IsVisible = false;
                        SubmitButton.IsVisible = false;
                        lblResetPasswordResult.Text = string.Format(Localization.GetString("ResetPasswordSuccess"), EmailEntry.Text.ToString());
                        ResetPasswordResultFrame.IsVisible = true;
                        AnimationView.PlayAnimation();
                    }
                    else
                    {
                        await DisplayAlert(Localization.GetString("Info"), model.Message, Localization.GetString("Ok"));
                    }
                }
                else if (t.ShowError)
                {
                    // A failed call is alerted only when the response sets ShowError, and
                    // otherwise it fails silently.
                    await DisplayAlert(Localization.GetString("Info"), t.Message, Localization.GetString("Ok"));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task SendSmsForPaswordRecovery()
        {
            try
            {
                TaskResponse t = await WebApiService.SendSmsForPasswordRecovery(EmailEntry.Text);
                if (t.IsSucceed)
                {
                    PasswordRecoverySmsResponseModel model = (PasswordRecoverySmsResponseModel)t.Data;
                    // CheckSms is async void, so this method returns once the modal push has
                    // started, not when verification ends.
                    CheckSms(model);
                }
                else if (t.ShowError)
                {
                    await DisplayAlert(Localization.GetString("Info"), t.Message, Localization.GetString("Ok"));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
