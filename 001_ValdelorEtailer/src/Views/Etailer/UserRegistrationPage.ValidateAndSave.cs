/*
 * Validates the registration/profile form, copies its values into the shared customerModel field
 * and sends that model to the web API. ValidateFormAsync checks the fields in a fixed order and
 * stops at the first failure. UpdateCustomerInfo then fills customerModel and either saves at once
 * (IsRegister true) or calls CheckUserAsync first, which may detour through an SMS validation page
 * before SaveUserAsync runs. The save result code decides what comes next: a refresh of the local
 * user, a login with the new credentials through TryToLogin, or an alert. The remaining handlers
 * open the contract texts held in registerInfoResponse and delete the account.
 */
using Newtonsoft.Json;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using Valdelor.NotificationSDK.Helpers;
using System;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class UserRegistrationPage : ContentPage
    {
        /// <summary>
        /// Returns false at the first failing check, after scrolling MainScrollView to that control
        /// without animation, so only one problem is reported per tap. The order of the checks is
        /// the order the user sees them fixed.
        /// </summary>
        private async Task<bool> ValidateFormAsync(CustomerSettingsModel model)
        {
            // The user name is only checked when the settings enable the field.
            if (model.UserNameEnabled)
            {
                if (await UserNameEntry.NullOrEmptyValidatetion() == false)
                {
                    await MainScrollView.ScrollToAsync(UserNameEntry.X, UserNameEntry.Y, false);
                    return false;
                }
            }
            if (await FirstNameEntry.NullOrEmptyValidatetion() == false)
            {
                await MainScrollView.ScrollToAsync(FirstNameEntry.X, FirstNameEntry.Y, false);
                return false;
            }
            if (await LastNameEntry.NullOrEmptyValidatetion() == false)
            {
                await MainScrollView.ScrollToAsync(LastNameEntry.X, LastNameEntry.Y, false);
                return false;
            }
            if (await EmailEntry.EmailValidation() == false)
            {
                await MainScrollView.ScrollToAsync(EmailEntry.X, EmailEntry.Y, false);
                return false;
            }
            // The loyalty card number gets only a length check here, not an empty check.
            if (await LoyaltyCardNumberEntry.MinLengthValidation() == false)
            {
                await MainScrollView.ScrollToAsync(LoyaltyCardNumberEntry.X, LoyaltyCardNumberEntry.Y, false);
                return false;
            }
            // Password fields are checked only when IsRegister is false, which is also the only
            // case where UpdateCustomerInfo copies a password into the model.
            if (!UserHelper.GetInstance.IsRegister)
            {
                if (await PasswordEntry.NullOrEmptyValidatetion() == false)
                {
                    await MainScrollView.ScrollToAsync(PasswordEntry.X, PasswordEntry.Y, false);
                    return false;
                }
                // Runs after the empty check above. With PasswordMinLength 6, a five-character
                // password fails here, and 6 is formatted into the localized error text.
                if (PasswordEntry.Text.ToString().Length < model.PasswordMinLength)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), string.Format(LocalizationHelper.GetString("PasswordMinValidationError"), model.PasswordMinLength), ToastNotificationType.Error, 2, null, true);
                    await MainScrollView.ScrollToAsync(PasswordEntry.X, PasswordEntry.Y, false);
                    return false;
                }
                if (await ConfirmPasswordEntry.NullOrEmptyValidatetion() == false)
                {
                    await MainScrollView.ScrollToAsync(ConfirmPasswordEntry.X, ConfirmPasswordEntry.Y, false);
                    return false;
                }
                // string.Equals is an ordinal, case-sensitive comparison, so "Abc1" and "abc1" do
                // not match.
                if (!PasswordEntry.Text.ToString().Equals(ConfirmPasswordEntry.Text.ToString()))
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("PasswordsMatchValidation"), ToastNotificationType.Error, 2, null, true);
                    await MainScrollView.ScrollToAsync(ConfirmPasswordEntry.X, ConfirmPasswordEntry.Y, false);
                    return false;
                }
            }
            if (model.CompanyEnabled)
            {
                if (await CompanyEntry.NullOrEmptyValidatetion() == false)
                {
                    await MainScrollView.ScrollToAsync(CompanyEntry.X, CompanyEntry.Y, false);
                    return false;
                }
            }
            // A required phone must be non-empty and long enough. An optional phone gets only the
            // length check.
            if (model.PhoneEnabled)
            {
                if (model.PhoneRequired)
                {
                    if (await PhoneEntry.NullOrEmptyValidatetion() == false)
                    {
                        await MainScrollView.ScrollToAsync(PhoneEntry.X, PhoneEntry.Y, false);
                        return false;
                    }
                    if (await PhoneEntry.MinLengthValidation() == false)
                    {
                        await MainScrollView.ScrollToAsync(PhoneEntry.X, PhoneEntry.Y, false);
                        return false;
                    }
                }
                else
                {
                    if (await PhoneEntry.MinLengthValidation() == false)
                    {
                        await MainScrollView.ScrollToAsync(PhoneEntry.X, PhoneEntry.Y, false);
                        return false;
                    }
                }
            }
            // The same required/optional split as the phone applies. UpdateCustomerInfo later
            // stores this entry's text in customerModel.Fax.
            if (model.FaxEnabled) //Mobile Phone
            {
                if (model.FaxRequired)
                {
                    if (await MobilePhoneEntry.NullOrEmptyValidatetion() == false)
                    {
                        await MainScrollView.ScrollToAsync(MobilePhoneEntry.X, MobilePhoneEntry.Y, false);
                        return false;
                    }
                    if (await MobilePhoneEntry.MinLengthValidation() == false)
                    {
                        await MainScrollView.ScrollToAsync(MobilePhoneEntry.X, MobilePhoneEntry.Y, false);
                        return false;
                    }
                }
                else
                {
                    if (await MobilePhoneEntry.MinLengthValidation() == false)
                    {
                        await MainScrollView.ScrollToAsync(MobilePhoneEntry.X, MobilePhoneEntry.Y, false);
                        return false;
                    }
                }
            }
            // Only the presence of a date is checked, not its range.
            if (model.DateOfBirthEnabled)
            {
                if (!rowBirthDate.SelectedDate.HasValue)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BirthDate") + " " + LocalizationHelper.GetString("IsRequired"), ToastNotificationType.Error, 2, null, true);
                    await MainScrollView.ScrollToAsync(rowBirthDate.X, rowBirthDate.Y, false);
                    return false;
                }
            }
            if (model.EducationStatusEnabled)
            {
                if (model.EducationStatusRequired)
                {
                    // Index 0 counts as no choice, so a required picker must be moved past its
                    // first item to pass.
                    if (spnEducationStatus.SelectedIndex == 0)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("EducationRequired"), ToastNotificationType.Error, 2, null, true);
                        await MainScrollView.ScrollToAsync(spnEducationStatus.X, spnEducationStatus.Y, false);
                        return false;
                    }
                }
            }
            if (model.JobEnabled)
            {
                if (model.JobRequired)
                {
                    if (spnJob.SelectedIndex == 0)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("JobRequired"), ToastNotificationType.Error, 2, null, true);
                        await MainScrollView.ScrollToAsync(spnJob.X, spnJob.Y, false);
                        return false;
                    }
                }
            }
            if (model.MaritalStatusEnabled)
            {
                if (model.MaritalStatusRequired)
                {
                    if (spnMaritalStatus.SelectedIndex == 0)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("MaritalStatusRequired"), ToastNotificationType.Error, 2, null, true);
                        await MainScrollView.ScrollToAsync(spnMaritalStatus.X, spnMaritalStatus.Y, false);
                        return false;
                    }
                }
            }
            // City is checked before country, so a form missing both reports only the city.
            if (model.PlaceOfBirthEnabled)
            {
                if (model.PlaceOfBirthRequired)
                {
                    if (spnBirthCity.SelectedIndex == 0)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BirthCityRequired"), ToastNotificationType.Error, 2, null, true);
                        await MainScrollView.ScrollToAsync(spnBirthCity.X, spnBirthCity.Y, false);
                        return false;
                    }
                    if (spnBirthCountry.SelectedIndex == 0)
                    {
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BirthCountryRequired"), ToastNotificationType.Error, 2, null, true);
                        await MainScrollView.ScrollToAsync(spnBirthCountry.X, spnBirthCountry.Y, false);
                        return false;
                    }
                }
            }
            // Reached only when every enabled check has passed.
            return true;
        }

        /// <summary>
        /// Must run before CheckUserAsync or SaveUserAsync, because both send the shared
        /// customerModel field filled here. A picker whose SelectedItem is not a ComboLookupModel
        /// keeps the model's previous value. Otherwise its Value string is parsed with int.Parse.
        /// That parse sits outside the try below, so a FormatException goes to this method's
        /// caller.
        /// </summary>
        private async Task UpdateCustomerInfo()
        {
            customerModel.BirthCityId = spnBirthCity.SelectedItem is ComboLookupModel city ? int.Parse(city.Value) : customerModel.BirthCityId;
            customerModel.BirthCountryId = spnBirthCountry.SelectedItem is ComboLookupModel country ? int.Parse(country.Value) : customerModel.BirthCountryId;
            customerModel.Company = CompanyEntry.Text;
            customerModel.EducationStatus = spnEducationStatus.SelectedItem is ComboLookupModel education ? int.Parse(education.Value) : customerModel.EducationStatus;
            // The mobile phone entry is stored in the Fax field with special characters removed.
            // The same value becomes the SMS target in CheckSms.
            customerModel.Fax = Utils.RemoveSpecialCharacters(MobilePhoneEntry.Text);
            customerModel.FirstName = FirstNameEntry.Text;
            // No selection gives "M", "M" stays "M", and any other value, such as "F" or "X",
            // becomes "F".
            customerModel.Gender = rowGender.SelectedItem != null ? rowGender.SelectedItem.ToString() == "M" ? "M" : "F" : "M";
            customerModel.JobId = spnJob.SelectedItem is ComboLookupModel job ? int.Parse(job.Value) : customerModel.JobId;
            customerModel.LastName = LastNameEntry.Text;
            customerModel.MaritalStatus = spnMaritalStatus.SelectedItem is ComboLookupModel marital ? int.Parse(marital.Value) : customerModel.MaritalStatus;
            customerModel.Phone = Utils.RemoveSpecialCharacters(PhoneEntry.Text);
            customerModel.Username = UserNameEntry.Text;
            customerModel.LoyaltyCardNumber = LoyaltyCardNumberEntry.Text;
            customerModel.Newsletter = chkLetters.IsChecked;
            // Day, month and year are overwritten only when the date row is visible and has a
            // value. Otherwise the model keeps its earlier date parts.
            if (rowBirthDate.IsVisible)
            {
                if (rowBirthDate.SelectedDate.HasValue)
                {
                    customerModel.DateOfBirthDay = rowBirthDate.SelectedDate.Value.Date.Day;
                    customerModel.DateOfBirthMonth = rowBirthDate.SelectedDate.Value.Date.Month;
                    customerModel.DateOfBirthYear = rowBirthDate.SelectedDate.Value.Date.Year;
                }
            }
            customerModel.Email = EmailEntry.Text;
            customerModel.CustomerType = CustomerTypeEntry.GetSelectedItemIdAsInt();

            // The local first and last names are stored before the server call, so they are kept
            // even when the save later fails.
            await UserHelper.GetInstance.SetUserFirstName(FirstNameEntry.Text);
            await UserHelper.GetInstance.SetUserLastName(LastNameEntry.Text);

            if (!UserHelper.GetInstance.IsRegister)
            {
                // The confirm field is used, trimmed. Validation compared the untrimmed texts, so
                // " abc " typed in both fields is stored as "abc".
                customerModel.Password = ConfirmPasswordEntry.Text.ToString().Trim();
            }

            // Exceptions from the check or save path, including those rethrown by
            // UpdateCustomerResponseAsync, end up as an alert with the exception message.
            try
            {
                if (UserHelper.GetInstance.IsRegister)
                {
                    await SaveUserAsync();
                }
                else
                {
                    await CheckUserAsync();
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), ex.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        private async Task CheckUserAsync()
        {
            // The response Data is cast to CustomerSaveResponseModel when the call succeeds, so
            // that is the type this path expects.
            TaskResponse response = await WebApiService.CheckCustomer(CustomerModel.SetUpdateCustomerObject(customerModel));
            if (response.IsSucceed)
            {
                CustomerSaveResponseModel responseModel = (CustomerSaveResponseModel)response.Data;
                // When SMS validation is enabled, the save is deferred until the SMS page reports
                // success. Otherwise the model is saved at once.
                if (responseModel.SmsValidationEnable)
                {
                    // CheckSms is async void and not awaited, so this method returns as soon as
                    // the modal page is being pushed.
                    CheckSms(responseModel);
                }
                else
                {
                    await SaveUserAsync();
                }
            }
            else
            {
                // Failures are shown only when the response asks for it. Otherwise they pass
                // silently.
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        /// <summary>
        /// Sends the same customerModel to CustomerSave and passes the result to
        /// UpdateCustomerResponseAsync, which acts on its ResponseInfo.Code.
        /// </summary>
        private async Task SaveUserAsync()
        {
            TaskResponse response = await WebApiService.CustomerSave(CustomerModel.SetUpdateCustomerObject(customerModel));
            if (response.IsSucceed)
            {
                CustomerSaveResponseModel responseModel = (CustomerSaveResponseModel)response.Data;
                await UpdateCustomerResponseAsync(responseModel);
            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        /// <summary>
        /// Maps ResponseInfo.Code to an action. 0 shows the server message. 1 refreshes the user
        /// and leaves the page. 2, 3 and 5 show localized alerts. 4 shows a four-second toast and
        /// logs in. Any other code does nothing.
        /// </summary>
        private async Task UpdateCustomerResponseAsync(CustomerSaveResponseModel responseModel)
        {
            try
            {
                if (responseModel.ResponseInfo.Code == 0)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), responseModel.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                }
                else if (responseModel.ResponseInfo.Code == 1)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("resultCode1ForCustomerSave"), ToastNotificationType.Success, 2, null, true);
                    // Subscribers hear about the update before the customer info is reloaded and
                    // the page is popped.
                    MessagingCenter.Send(this, "UserInfoUpdated", true);
                    await GetCustomerInfo(responseModel.CustomerId);
                    await Shell.Current.Navigation.PopAsync();
                }
                else if (responseModel.ResponseInfo.Code == 2)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("resultCode2ForCustomerSave"), LocalizationHelper.GetString("Ok"));
                }
                else if (responseModel.ResponseInfo.Code == 3)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("resultCode3ForCustomerSave"), LocalizationHelper.GetString("Ok"));
                }
                else if (responseModel.ResponseInfo.Code == 4)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("resultCode4ForCustomerSave"), ToastNotificationType.Success, 4, null, true);
                    await TryToLogin();
                }
                else if (responseModel.ResponseInfo.Code == 5)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("resultCode5ForCustomerSave"), LocalizationHelper.GetString("Ok"));
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack, so the caller's handler decides how the error
                // is shown.
                throw;
            }
        }

        /// <summary>
        /// Logs in with the email and password that were just saved, both encrypted before sending.
        /// On success the user is marked registered and reloaded. Every path ends in
        /// NotifyLoginComleted, including exceptions, which are not shown to the user.
        /// </summary>
        private async Task TryToLogin()
        {
            try
            {
                string email = CryptionHelper.Encrypt(customerModel.Email);
                string password = CryptionHelper.Encrypt(customerModel.Password);
                TaskResponse response = await WebApiService.AuthCustomer(email, password);
                if (response.IsSucceed)
                {
                    CheckUserResponseModel checkUserResponseModel = (CheckUserResponseModel)response.Data;
                    await UserHelper.GetInstance.SetAsRegistered();
                    // The UserID from the auth response, not the one from the save response, is
                    // used to load the customer.
                    await GetCustomerInfo(checkUserResponseModel.UserID);

                    NotifyLoginComleted(true);
                }
                else
                {
                    // NotifyLoginComleted is async void, so the page may start popping while the
                    // alert below is shown.
                    NotifyLoginComleted(false);
                    if (response.ShowError)
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    }
                }
            }
            catch (Exception)
            {
                NotifyLoginComleted(false);
            }
        }

        private async Task GetCustomerInfo(int UserID)
        {
            // The id is stored before the info request, which takes no id argument.
            await UserHelper.GetInstance.SetUserCustomerId(UserID);
            TaskResponse infoResponse = await WebApiService.GetCustomerInfo();

            // This local shadows the field, so the fallback below reads the form's model while the
            // server copy replaces it only on success.
            CustomerModel customerModel = this.customerModel;
            if (infoResponse.IsSucceed)
            {
                customerModel = ((RegisterInfoResponseModel)infoResponse.Data).CustomerInfo;
            }
            // When the info request failed, the data from the form is used instead.
            await UserHelper.GetInstance.RegisterUser(UserID, customerModel.FirstName, customerModel.LastName, customerModel.Phone, customerModel.Fax, customerModel.Email, customerModel.Username, customerModel.ElitCustomer);
            // The shopping cart is reloaded so it reflects the newly registered customer.
            await ShoppingCartHelper.GetInstance.GetShoppingCart(this, 0, false);
        }

        /// <summary>
        /// On success, LoginCompletedAfterRegistration is sent. On failure, the email is kept as
        /// the user name. Either way, the page is popped only when more than one page is on the
        /// stack, so the root page is never removed.
        /// </summary>
        private async void NotifyLoginComleted(bool succeeded)
        {
            if (succeeded)
            {
                MessagingCenter.Send(this, "LoginCompletedAfterRegistration", succeeded);
                if (Shell.Current.Navigation.NavigationStack.Count > 1)
                {
                    await Shell.Current.Navigation.PopAsync(false);
                }
            }
            else
            {
                await UserHelper.GetInstance.SetUserName(customerModel.Email);
                if (Shell.Current.Navigation.NavigationStack.Count > 1)
                {
                    await Shell.Current.Navigation.PopAsync(false);
                }
            }
        }

        /// <summary>
        /// Each contract handler opens its HTML text only when customerModel is set and the guarded
        /// body is not null. The texts come from registerInfoResponse, which the profile edit fills too.
        /// </summary>
        private async void PrivacyContract_Tapped(object sender, EventArgs e)
        {
            if (customerModel != null)
            {
                // This handler and PrivacyNotice_Tapped show the same AcceptPrivacyNoticeBody,
                // each under its own title.
                if (registerInfoResponse.AcceptPrivacyNoticeBody != null)
                {
                    HtmlWebViewSource htmlSource = new HtmlWebViewSource
                    {
                        Html = registerInfoResponse.AcceptPrivacyNoticeBody
                    };
                    // The HTML is shown in a WebPageViewer pushed onto the Shell navigation stack.
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("PrivacyContract"), htmlSource));
                }
            }
        }

        private async void MembershipContract_Tapped(object sender, EventArgs e)
        {
            if (customerModel != null)
            {
                // The membership contract has its own body field in registerInfoResponse.
                if (registerInfoResponse.AcceptMemberShipContractBody != null)
                {
                    HtmlWebViewSource htmlSource = new HtmlWebViewSource
                    {
                        Html = registerInfoResponse.AcceptMemberShipContractBody
                    };
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("MembershipContract"), htmlSource));
                }
            }
        }

        private async void PrivacyNotice_Tapped(object sender, EventArgs e)
        {
            if (customerModel != null)
            {
                if (registerInfoResponse.AcceptPrivacyNoticeBody != null)
                {
                    HtmlWebViewSource htmlSource = new HtmlWebViewSource
                    {
                        Html = registerInfoResponse.AcceptPrivacyNoticeBody
                    };
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("PrivacyNotice"), htmlSource));
                }
            }
        }

        private async void ExplicitConsentText_Tapped(object sender, EventArgs e)
        {
            if (customerModel != null)
            {
                // The explicit consent text is shown only when its body has been loaded.
                if (registerInfoResponse.AcceptExplicitConsentBody != null)
                {
                    HtmlWebViewSource htmlSource = new HtmlWebViewSource
                    {
                        Html = registerInfoResponse.AcceptExplicitConsentBody
                    };
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("ExplicitConsentText"), htmlSource));
                }
            }
        }

        private async void CommercialMessageAndInformationTextConsentFormApproval_Tapped(object sender, EventArgs e)
        {
            if (customerModel != null)
            {
                // The commercial message permission body is shown under the consent form title.
                if (registerInfoResponse.AcceptCommercialMessagePermissionBody != null)
                {
                    HtmlWebViewSource htmlSource = new HtmlWebViewSource
                    {
                        Html = registerInfoResponse.AcceptCommercialMessagePermissionBody
                    };
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("CommercialMessageAndInformationTextConsentFormText"), htmlSource));
                }
            }
        }

        /// <summary>
        /// Subscribes before pushing the modal page, so a result sent by CheckSmsValidationPage
        /// cannot be missed. The handler unsubscribes on its first message, so each call of
        /// CheckSms can trigger at most one save. That save happens only when the page reports
        /// true, and it runs on the main thread.
        /// </summary>
        private async void CheckSms(CustomerSaveResponseModel responseModel)
        {
            MessagingCenter.Subscribe<CheckSmsValidationPage, bool>(this, "IsSuccess", (sender, args) =>
            {
                MessagingCenter.Unsubscribe<CheckSmsValidationPage, bool>(this, "IsSuccess");
                if (args)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SaveUserAsync();
                    });
                }
            });
            // The SMS goes to customerModel.Fax, which holds the mobile phone number, and
            // "UserRegistration" is passed as the caller tag.
            await Shell.Current.Navigation.PushModalAsync(new CheckSmsValidationPage(new SmsSettingsModel
            {
                SmsValidationEnable = responseModel.SmsValidationEnable,
                CustomerGuid = responseModel.CustomerGuid,
                SmsValidityTime = responseModel.SmsValidityTime,
                Phone = customerModel.Fax
            }, "UserRegistration"));
        }

        private async void DeleteUserButton_Clicked(object sender, EventArgs e)
        {
            // Nothing happens unless the user confirms the warning with Yes.
            if (await DisplayAlert(LocalizationHelper.GetString("Warning"), LocalizationHelper.GetString("DeleteUserWarning"), LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No")))
            {
                // The indicator is started before the delete request and stopped after it
                // finishes, whether it succeeded or not. Both updates run on the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = true;
                });
                await DeleteUserAcoountAsync();
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });
            }
        }

        /// <summary>
        /// On success, the local user is unregistered, the cart is reloaded, the push token is
        /// saved again with the current notification settings and stored card data is cleared. The
        /// server message is shown next, and the app shell is restarted last, so the alert is
        /// dismissed before the restart.
        /// </summary>
        private async Task DeleteUserAcoountAsync()
        {
            TaskResponse response = await WebApiService.DeleteUserAcoount();
            if (response.IsSucceed)
            {
                // A successful response carries a ResponseInfoModel, whose Message is shown to the
                // user below.
                ResponseInfoModel responseModel = (ResponseInfoModel)response.Data;
                await UserHelper.GetInstance.UnRegisterUser();
                await ShoppingCartHelper.GetInstance.GetShoppingCart(this, 0, false);
                var notificationSettings = DependencyService.Get<INotificationManager>().GetNotificationSettings();
                UserHelper.SaveToken(NotificationUtils.GetCurrentToken(), notificationSettings);
                PaymentMethodHelper.ClearCreditCardInfo();
                PaymentMethodHelper.ClearPromotionCardInfo();
                await DisplayAlert(LocalizationHelper.GetString("Info"), responseModel.Message, LocalizationHelper.GetString("Ok"));
                Utils.StartAppShell();
            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }
    }
}
