/*
 * Gathers app-wide string keys, UI values and numeric limits in one static class, so callers share
 * a single spelling of each key instead of repeating literals. Most members are public or internal
 * static fields that are neither readonly nor const, so any code in the assembly can reassign them
 * at run time. StepTitles and ProgressColor are computed properties that build a fresh value on
 * every read.
 */
using System.Collections.Generic;
using Valdelor.Etailer.Helpers;
using Xamarin.Forms;

namespace Valdelor.Etailer.Services
{
    public static class Constants
    {
        /// <summary>
        /// Two entry styles whose underlying numeric values follow declaration order, so OutLined
        /// is 0 and Vertical is 1.
        /// </summary>
        public enum EntryTypeEnum
        {
            OutLined,
            Vertical
        }

        /// <summary>
        /// The field name and its string value can differ, so code that compares or stores these
        /// keys sees only the value, never the field name; changing a value changes what every
        /// caller matches against.
        /// </summary>
        public static string keyLocalSearchHistory = "LocalSearchHistory";

        public static string keyUserName = "UserName";
        public static string keyUserPassword = "UserPassword";

        /// <summary>
        /// The Temp group mirrors the unsuffixed group below one for one, with separate id and name
        /// keys for state, county and district, and a single key for country.
        /// </summary>
        public static string keyUserCountryTemp = "UserCountryTemp";
        public static string keyUserStateTemp = "UserStateTemp";
        public static string keyUserStateNameTemp = "UserStateNameTemp";
        public static string keyUserCountyTemp = "UserCountyTemp";
        public static string keyUserCountyNameTemp = "UserCountyNameTemp";
        public static string keyUserDistrictTemp = "UserDistrictTemp";
        public static string keyUserDistrictNameTemp = "UserDistrictNameTemp";

        public static string keyUserCountry = "UserCountry";
        public static string keyUserState = "UserState";
        public static string keyUserStateName = "UserStateName";
        public static string keyUserCounty = "UserCounty";
        public static string keyUserCountyName = "UserCountyName";
        public static string keyUserDistrict = "UserDistrict";
        public static string keyUserDistrictName = "UserDistrictName";

        public static string keyDeliveryZoneId = "UserDeliveryZoneId";
        public static string keyDeliveryZoneName = "UserDeliveryZoneName";

        public static string keyTutorialSeen = "TutorialSeen";
        public static string keyShoppingListDetailTutorialSeen = "ShoppingListDetailTutorialSeen";
        public static string keyShoppingListTutorialSeen       = "ShoppingListTutorialSeen";


        public static string keyCustomerId       = "CustomerId";
        public static string keyCustomerEmail    = "CustomerEposta";

        public static string keyCustomerName     = "CustomerName";
        public static string keyCustomerSurName  = "CustomerSurName";
        public static string keyCustomerPhone    = "CustomerPhone";
        public static string keyCustomerMobilePhone = "CustomerMobilePhone";

        public static string keyUseAppAsGuest = "UseAppAsGuest";

        public static string keyRecentlyViewed = "RecentlyViewedProducts";
        public static string keyCustomerUserName = "CustomerUserName";

        public static string keyIsCustomerElite = "IsCustomerElite";

        public static string keyRegistrationKeyTransferred = "keyRegistrationKeyTransferred";

        public static string keyAppRegistred = "keyAppRegistred";

        public static string keyAskManualCameraPermission = "AskManualCameraPermission";
        public static string keyAskManualMicrophonePermission = "AskManualMicrophonePermission";

        /// <summary>
        /// Each read calls LocalizationHelper.GetString four times and returns a new list in
        /// checkout step order, so the titles follow the current language and a caller can modify
        /// its copy without affecting any other caller.
        /// </summary>
        public static List<string> StepTitles
        {
            get
            {
                return new List<string>() { LocalizationHelper.GetString("OrderAddressSelection"), LocalizationHelper.GetString("DeliveryTimeSelection"), LocalizationHelper.GetString("PaymentMethodSelection"), LocalizationHelper.GetString("OrderApproveSelection") };
            }
            // The setter discards its value, so assignments compile but never change what the
            // getter returns.
            set
            {
            }
        }

        public static Color ProgressColor
        {
            get
            {
                // A new Color is parsed from the same hex string on every read, so callers always
                // get the same green.
                return Color.FromHex("#1EAD45");
            }
        }
        public static string keyAutoSearch = "AutoSearch";

        public static string keyLanguageId       = "LanguageId";
        public static string keyLanguageName     = "LanguageName";
        public static string keyLanguageCulture  = "LanguageCulture";

        public static string keyAdditionalOrderParentId = "AdditionalOrderParentId";

        public static string keyCurrentPushToken = "CurrentPushToke";

        public static string keyTemporaryCustomerId = "TemporaryCustomerId";

        public static string keyCurrentCustomerId = "CurrentCustomerId";

        public static string keyDefaultAutoSearchSettingHasBeenSet = "DefaultAutoSearchSettingHasBeenSet";

        public static string keyDisableBillingAddressCheckoutStep = "DisableBillingAddressCheckoutStep";

        public static string keyNotificationReceivedOnBackground = "NotificationReceivedOnBackground";
        public static string keyCurrentOrderId = "CurrentOrderId";

        public static string keyBasketHasBeenRefreshed = "BasketHasBeenRefreshed";

        /// <summary>
        /// Internal rather than public, so these search limits can be read or changed only inside
        /// this assembly: at least 2 characters of search text and 50 results per page.
        /// </summary>
        internal static int MinLengthOfSearchText = 2;
        internal static int SearchPageSize = 50;

        public static string ProductQuantityRefreshing = "ProductQuantityRefreshing";

        internal static string DefaultIdentityNumberForInvoice = "11111111111";

        public static string GarantiOrderNumber = "GarantiOrderNumber";
        public static string keySelectedPaymentMethod = "SelectedPaymentMethod";
        public static string keySelectedMasterpassCardName = "SelectedMasterpassCardName";
        public static string keyPayWithRegisteredMasterpassCard = "PayWithRegisteredMasterpassCard";

        internal static string keyGuestPhoneNumberOnInvoiceAddres = "GuestPhoneNumberOnInvoiceAddres";

        internal static string keyGuestPhoneNumberOnDeliveryAddres = "GuestPhoneNumberOnDeliveryAddres";
        internal static string keyGuestSelectedMobilePhone = "GuestSelectedMobilePhone";

        public static string keyInitialSetupForNotification = "InitialSetupForNotification";
        /// <summary>
        /// The name gives the unit as milliseconds, so 500 means a half-second delay.
        /// </summary>
        internal static int DefaultUpdateCartDelayTimeFromMilliseconds = 500;
    }
}
