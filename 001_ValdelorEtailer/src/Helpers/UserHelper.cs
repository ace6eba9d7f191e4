/*
 * Stores and reads the signed-in customer's profile, guest mode and registration flags as
 * key-value preferences through Utils, with one shared instance reached through GetInstance.
 * RegisterUser writes a full profile and marks the app registered, and UnRegisterUser resets those
 * same keys to zero, empty or false. The single-field setters and getters each touch one key.
 * Guest mode has its own flag and mobile phone key, which GetUserMobilePhone prefers while the
 * flag is set. SaveToken hands the stored name, surname, email and phone to the notification SDK
 * once it accepts the supplied settings.
 */
using Valdelor.Etailer.Services;
using Valdelor.NotificationSDK.Helpers;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Valdelor.Etailer.Models;

using Xamarin.Essentials;


namespace Valdelor.Etailer.Helpers
{
    public class UserHelper
    {
        /// <summary>
        /// Created on the first read of GetInstance; it holds no other fields, so all state lives
        /// in the preferences.
        /// </summary>
        static UserHelper instance = null;
        UserHelper()
        {

        }
        public static UserHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Leaves guest mode first, which also clears the guest mobile phone, so GetUserMobilePhone
        /// returns the registered number afterwards. The registered flag is written last, after all
        /// profile keys.
        /// </summary>
        internal async Task RegisterUser(int CustomerId, string FirstName, string LastName, string Phone, string MobilePhone, string Email, string UserName, bool IsEliteMember)
        {
            await DisableGuestUser();
            await Utils.SaveIntPreferences(Constants.keyCustomerId, CustomerId);
            await Utils.SaveStringPreferences(Constants.keyCustomerName, FirstName);
            await Utils.SaveStringPreferences(Constants.keyCustomerSurName, LastName);
            await Utils.SaveStringPreferences(Constants.keyCustomerPhone, Phone);
            await Utils.SaveStringPreferences(Constants.keyCustomerMobilePhone, MobilePhone);
            await Utils.SaveStringPreferences(Constants.keyCustomerEmail, Email);
            await Utils.SaveStringPreferences(Constants.keyCustomerUserName, UserName);
            await Utils.SaveBoolPreferences(Constants.keyIsCustomerElite, IsEliteMember);
            await Utils.SaveBoolPreferences(Constants.keyAppRegistred, true);
        }
        /// <summary>
        /// Resets only the profile keys and the registered flag; guest mode, the temporary customer
        /// id and the other flags keep their values.
        /// </summary>
        internal async Task UnRegisterUser()
        {
            await Utils.SaveIntPreferences(Constants.keyCustomerId, 0);
            await Utils.SaveStringPreferences(Constants.keyCustomerName, string.Empty);
            await Utils.SaveStringPreferences(Constants.keyCustomerSurName, string.Empty);
            await Utils.SaveStringPreferences(Constants.keyCustomerPhone, string.Empty);
            await Utils.SaveStringPreferences(Constants.keyCustomerMobilePhone, string.Empty);
            await Utils.SaveStringPreferences(Constants.keyCustomerEmail, string.Empty);
            await Utils.SaveStringPreferences(Constants.keyCustomerUserName, string.Empty);
            await Utils.SaveBoolPreferences(Constants.keyIsCustomerElite, false);
            await Utils.SaveBoolPreferences(Constants.keyAppRegistred, false);
        }
        internal async Task SetUserEliteStatus(bool value)
        {
            await Utils.SaveBoolPreferences(Constants.keyIsCustomerElite, value);
        }

        internal async Task SetUserCustomerId(int CustomerId)
        {
            await Utils.SaveIntPreferences(Constants.keyCustomerId, CustomerId);
        }
        internal async Task SetUserFirstName(string FirstName)
        {
            await Utils.SaveStringPreferences(Constants.keyCustomerName, FirstName);
        }
        internal async Task SetUserLastName(string LastName)
        {
            await Utils.SaveStringPreferences(Constants.keyCustomerSurName, LastName);
        }
        internal async Task SetUserPhone(string Phone)
        {
            await Utils.SaveStringPreferences(Constants.keyCustomerPhone, Phone);
        }
        internal async Task SetUserMobilePhone(string MobilePhone)
        {
            await Utils.SaveStringPreferences(Constants.keyCustomerMobilePhone, MobilePhone);
        }
        internal async Task SetUserEmail(string Email)
        {
            await Utils.SaveStringPreferences(Constants.keyCustomerEmail, Email);
        }

        internal async Task SetUserName(string UserName)
        {
            await Utils.SaveStringPreferences(Constants.keyCustomerUserName, UserName);
        }

        internal bool IsEliteMember()
        {
            return Utils.GetBoolPreferences(Constants.keyIsCustomerElite);
        }
        internal int GetUserCustomerId()
        {
            return Utils.GetIntPreferences(Constants.keyCustomerId);
        }

        internal string GetUserFirstName()
        {
            return Utils.GetStringPreferences(Constants.keyCustomerName);
        }
        internal string GetUserLastName()
        {
            return Utils.GetStringPreferences(Constants.keyCustomerSurName);
        }
        internal string GetUserPhone()
        {
            return Utils.GetStringPreferences(Constants.keyCustomerPhone);
        }
        /// <summary>
        /// While guest mode is on, returns the guest's selected phone instead of the stored
        /// customer mobile phone; that value is empty right after DisableGuestUser.
        /// </summary>
        internal string GetUserMobilePhone()
        {
            if (IsUserGuest())
                return Utils.GetStringPreferences(Constants.keyGuestSelectedMobilePhone);
            return Utils.GetStringPreferences(Constants.keyCustomerMobilePhone);
        }
        internal string GetUserEmail()
        {
            return Utils.GetStringPreferences(Constants.keyCustomerEmail);
        }
        internal string GetUserName()
        {
            return Utils.GetStringPreferences(Constants.keyCustomerUserName);
        }

        /// <summary>
        /// Kept under its own key, separate from the customer id; neither RegisterUser nor
        /// UnRegisterUser changes it.
        /// </summary>
        internal async Task SetTemporaryCustomerId(int CustomerId)
        {
            await Utils.SaveIntPreferences(Constants.keyTemporaryCustomerId, CustomerId);
        }
        internal int GetTemporaryCustomerId()
        {
            return Utils.GetIntPreferences(Constants.keyTemporaryCustomerId);
        }
        /// <summary>
        /// Reads the flag that RegisterUser, SetAsRegistered and TransferRegistrationKey set; it is
        /// not derived from the customer id here.
        /// </summary>
        internal bool IsRegister
        {
            get
            {
                return Utils.GetBoolPreferences(Constants.keyAppRegistred);
            }
        }
        internal async Task SetAsRegistered()
        {
            await Utils.SaveBoolPreferences(Constants.keyAppRegistred, true);           
        }
        internal string GetFullName()
        {
            // Joins the two names with one space without checks, so a missing name leaves a
            // leading or trailing space, and two missing names give " ".
            return Utils.GetStringPreferences(Constants.keyCustomerName) + " " + Utils.GetStringPreferences(Constants.keyCustomerSurName);
        }
        /// <summary>
        /// Needs both names non-empty. For example, a first name starting with "m" and a surname
        /// starting with "k" give "MK", while either name empty gives an empty string.
        /// </summary>
        internal string GetFirstCharactersOfFullName()
        {
            string name = Utils.GetStringPreferences(Constants.keyCustomerName);
            string surName = Utils.GetStringPreferences(Constants.keyCustomerSurName);
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(surName))
            {
                return name.Substring(0, 1).ToUpper() + surName.Substring(0, 1).ToUpper();
            }
            else
            {
                return string.Empty;
            }
        }
        internal async Task SetDisableBillingAddressCheckoutStep(bool value)
        {
            await Utils.SaveBoolPreferences(Constants.keyDisableBillingAddressCheckoutStep, value);
        }
        internal bool GetDisableBillingAddressCheckoutStep()
        {
            return Utils.GetBoolPreferences(Constants.keyDisableBillingAddressCheckoutStep);
        }

        /// <summary>
        /// Returns at once, because the work is queued on the main thread. The user is registered
        /// for notifications only when ValidateAndSaveConfig returns true, and the phone key is
        /// sent, not the mobile phone one.
        /// </summary>
        public static void SaveToken(string RefreshedToken, NotificationSettingsModel settings)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await NotificationHelper.ValidateAndSaveConfig(settings.EncryptedApiEndpoint, settings.EncryptedApiKey, settings.EncryptedConfigVersion, settings.EncryptedFromId, settings.EncryptedSenderId, settings.EncryptedSettingList))
                {

                    string name = Utils.GetStringPreferences(Constants.keyCustomerName);
                    string surname = Utils.GetStringPreferences(Constants.keyCustomerSurName);
                    string email = Utils.GetStringPreferences(Constants.keyCustomerEmail);
                    string phone = Utils.GetStringPreferences(Constants.keyCustomerPhone);
                    await NotificationHelper.RegisterNotificationUser(name, surname, email, phone, RefreshedToken);
                }
            });
        }

        internal async Task EnableGuestUser()
        {
            await Utils.SaveBoolPreferences(Constants.keyUseAppAsGuest, true);
        }
        /// <summary>
        /// Turning guest mode off also wipes the guest phone, so re-enabling guest mode starts with
        /// no phone until one is saved again.
        /// </summary>
        internal async Task DisableGuestUser()
        {
            await Utils.SaveBoolPreferences(Constants.keyUseAppAsGuest, false);
            await Utils.SaveStringPreferences(Constants.keyGuestSelectedMobilePhone, string.Empty);

        }

        internal bool IsUserGuest()
        {            
            return Utils.GetBoolPreferences(Constants.keyUseAppAsGuest);
        }
        internal bool RegistrationKeyTransferred()
        {
            return Utils.GetBoolPreferences(Constants.keyRegistrationKeyTransferred);
        }

        /// <summary>
        /// Marks the transfer done, then derives the registered flag from the stored customer id:
        /// an id of 42 sets it true and 0 sets it false. As async void it cannot be awaited, so the
        /// flags may not be written yet when it returns.
        /// </summary>
        internal async void TransferRegistrationKey()
        {
            await Utils.SaveBoolPreferences(Constants.keyRegistrationKeyTransferred, true);
            if (Utils.GetIntPreferences(Constants.keyCustomerId) > 0)
            {
                await Utils.SaveBoolPreferences(Constants.keyAppRegistred, true);
            }
            else
            {
                await Utils.SaveBoolPreferences(Constants.keyAppRegistred, false);
            }
        }
    }
}
