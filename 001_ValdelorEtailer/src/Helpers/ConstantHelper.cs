/*
 * Holds one constants object for the customer the app is built for and exposes its settings as
 * static properties. The properties read that object on every access, so they follow whichever
 * object SetCustomer last chose. RestUrl can also be overridden from an environment variable.
 */
using System;
using Valdelor.Etailer.CustomerConstants;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// Static access to the constants of the customer App.AppCustomer names; SetCustomer picks them.
    /// </summary>
    public static class ConstantHelper
    {
        /// <summary>
        /// Until SetCustomer runs, every property returns the defaults.
        /// </summary>
        private static DefaultConstants constants = new DefaultConstants();

        /// <summary>
        /// Call this after App.AppCustomer is set. Each call replaces the object, so values a
        /// caller read and stored earlier are not updated.
        /// </summary>
        public static void SetCustomer()
        {
            switch (App.AppCustomer)
            {
                case ValdelorMobileEtailerCustomerEnum.FenreVio: constants = new FenreVioConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.TeldeVio: constants = new TeldeVioConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.Ralderel: constants = new ZenvobexGidaConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.Dornetec: constants = new DornetecConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.Zalmera: constants = new ZalmeraConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.Lornetia: constants = new LornetiaConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.Beltato: constants = new BeltatoConstants(); break;
                case ValdelorMobileEtailerCustomerEnum.Zenralia: constants = new ZenraliaConstants(); break;
                // A customer with no case here gets the default constants.
                default: constants = new DefaultConstants(); break;
            }
        }

        /// <summary>
        /// ETAILER_REST_URL, when set, replaces the customer's web API address (with the closing slash
        /// WebApiUrl joins paths to).
        /// </summary>
        public static string RestUrl
        {
            get
            {
                // The variable is read on every access, so a change takes effect on the next read.
                string url = Environment.GetEnvironmentVariable("ETAILER_REST_URL");
                return string.IsNullOrEmpty(url) ? constants.RestUrl : url.TrimEnd('/') + "/";
            }
        }

        /// <summary>
        /// This property and all those below only forward to the current constants object and add
        /// no logic of their own.
        /// </summary>
        public static string DefaultLanguage => constants.DefaultLanguage;
        public static SplashScreenTypeEnum SplashScreenType => constants.SplashScreenType;
        public static bool ShowSplashScreenPage => constants.ShowSplashScreenPage;
        public static bool ShowTutorialPage => constants.ShowTutorialPage;
        public static bool IsWebServiceNew => constants.IsWebServiceNew;
        public static decimal MultiplierOfScaledProduct => constants.MultiplierOfScaledProduct;
        public static string CurrentCurrencySymbol => constants.CurrentCurrencySymbol;
        public static int PhoneMinLength => constants.PhoneMinLength;
        public static string MobilePhoneMask => constants.MobilePhoneMask;
        public static string PhoneMask => constants.PhoneMask;
        public static string Mask => constants.Mask;
        public static string CustomerServicePhone => constants.CustomerServicePhone;
        public static string CustomerServiceInfoMail => constants.CustomerServiceInfoMail;
        public static string E_ArchiveUrl => constants.E_ArchiveUrl;
        public static bool IsPushNotificationEnabled => constants.IsPushNotificationEnabled;
        public static bool IsMultiLanguageEnabled => constants.IsMultiLanguageEnabled;
        public static bool ShowAboutPage => constants.ShowAboutPage;
        public static int TotorialPageCount => constants.TotorialPageCount;
        public static string WhatsappPhone => constants.WhatsappPhone;
        public static string WhatsappPackageName => constants.WhatsappPackageName;
        public static int MarketPlaceId => constants.MarketPlaceId;
        public static bool MarketPlaceIsShow => constants.MarketPlaceIsShow;
        public static string AndroidStoreUrl => constants.AndroidStoreUrl;
        public static string IosStoreUrl => constants.IosStoreUrl;
        /// <summary>
        /// The URL groups below come in three variants with the suffixes _tr, _en and _mk. Callers
        /// choose which suffix to read.
        /// </summary>
        public static string FAQ_URL_tr => constants.FAQ_URL_tr;
        public static string FAQ_URL_en => constants.FAQ_URL_en;
        public static string FAQ_URL_mk => constants.FAQ_URL_mk;
        public static string PrivacyPolicy_URL_tr => constants.PrivacyPolicy_URL_tr;
        public static string PrivacyPolicy_URL_en => constants.PrivacyPolicy_URL_en;
        public static string PrivacyPolicy_URL_mk => constants.PrivacyPolicy_URL_mk;
        public static string HowToUse_URL_tr => constants.HowToUse_URL_tr;
        public static string HowToUse_URL_en => constants.HowToUse_URL_en;
        public static string HowToUse_URL_mk => constants.HowToUse_URL_mk;
        public static string AboutUs_URL_tr => constants.AboutUs_URL_tr;
        public static string AboutUs_URL_en => constants.AboutUs_URL_en;
        public static string AboutUs_URL_mk => constants.AboutUs_URL_mk;
        public static string ContactUs_URL_tr => constants.ContactUs_URL_tr;
        public static string ContactUs_URL_en => constants.ContactUs_URL_en;
        public static string ContactUs_URL_mk => constants.ContactUs_URL_mk;
        /// <summary>
        /// The card warning settings end the list, each also taken straight from the customer's
        /// constants.
        /// </summary>
        public static bool CreditCardWarning => constants.CreditCardWarning;
        public static string CreditCardWarningHeader => constants.CreditCardWarningHeader;
        public static string DebitCardWarningTitle => constants.DebitCardWarningTitle;
        public static string DebitCardWarningDescription => constants.DebitCardWarningDescription;
    }
}
