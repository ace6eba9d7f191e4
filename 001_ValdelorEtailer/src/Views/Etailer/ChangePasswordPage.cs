/*
 * Lets a signed-in user change their password from three entry fields. Pressing save validates the
 * fields and then sends the current and new passwords to the web API. A result code of 1 signs the
 * user out, shows a success toast and replaces this page with the sign-in page. Any other outcome
 * leaves the page open with an alert.
 */
namespace Valdelor.Etailer.Views.Etailer {
    using Valdelor.Etailer.Helpers;
    using Valdelor.Etailer.Models;
    using Valdelor.Etailer.Services;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordPage : Xamarin.Forms.ContentPage {
        
        public ChangePasswordPage() {
            this.InitializeComponent();
            // An empty back-button title means pages pushed from here show no text beside their
            // back arrow.
            Xamarin.Forms.NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("ProfileInfo");
        }
        
        async void ChangePassword() {
            if (await FormIsValid()) {
                ChangeCustomerPassword();
            }
        }

        /// <summary>
        /// Checks run in order and return at the first failure, so the user sees at most one alert
        /// per save.
        /// </summary>
        async Task<bool> FormIsValid()
        {
            bool isValid = true;
            if (!await CurrentPasswordEntry.NullOrEmptyValidatetion()) {
                return false;
            }

            if (!await NewPasswordEntry.NullOrEmptyValidatetion())
            {
                return false;
            }

            if (!await NewPasswordAgainEntry.NullOrEmptyValidatetion())
            {
                return false;
            }

            // string.Equals is ordinal and case-sensitive, so "Abc1" and "abc1" count as different
            // passwords.
            if (!NewPasswordEntry.Text.ToString().Equals(NewPasswordAgainEntry.Text.ToString()))
            {
                await DisplayAlert(LocalizationHelper.GetString("Error"), LocalizationHelper.GetString("PasswordsMatchValidation"), LocalizationHelper.GetString("Ok"));
                return false;
            }

            if (CurrentPasswordEntry.Text.ToString().Equals(NewPasswordEntry.Text.ToString()))
            {
                await DisplayAlert(LocalizationHelper.GetString("Error"), LocalizationHelper.GetString("NewOldPassword"), LocalizationHelper.GetString("Ok"));
                return false;
            }


            return isValid;
        }

        async void ChangeCustomerPassword()
        {
            TaskResponse response = await WebApiService.ChangePasword(CurrentPasswordEntry.Text.ToString(), NewPasswordEntry.Text.ToString());
            // IsSucceed only shows that a response came back; the server's own result is read from
            // Code in the ResponseInfoModel held in Data.
            if (response.IsSucceed)
            {
                ResponseInfoModel _responseInfoModel = (ResponseInfoModel)response.Data;
                if (_responseInfoModel.Code == 1)
                {
                    // The user is signed out before the sign-in page opens.
                    await UserHelper.GetInstance.UnRegisterUser();
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("PasswordChangeSuccess"), ToastNotificationType.Success, 2);
                    await Shell.Current.Navigation.PushAsync(new LoginPage(false));
                    // The page is removed after the sign-in page is pushed, so going back cannot
                    // return to this form.
                    Navigation.RemovePage(this);
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), _responseInfoModel.Message, LocalizationHelper.GetString("Ok"));
                }
                
            }
            else
            {
                // Failures with ShowError false are not shown to the user.
                if (response.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message.ToString(), LocalizationHelper.GetString("Ok"));
            }
        }

        private async void SaveButtonClick(object sender, EventArgs e)
        {
            ChangePassword();
        }
    }
}
