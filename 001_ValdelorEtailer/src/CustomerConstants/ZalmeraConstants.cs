/*
 * Settings for a multi-language storefront whose REST host also serves the FAQ, privacy, how-to,
 * about and contact pages, each with a Turkish and an English version. The default language
 * follows the current culture reported by CrossMultilingual each time it is read. The About page
 * is shown here, unlike the base.
 */
using Plugin.Multilingual;
using System.Globalization;

namespace Valdelor.Etailer.CustomerConstants
{
    class ZalmeraConstants : DefaultConstants
    {
        public override string RestUrl { get; set; } = "http://203.0.113.26:8024/";
        public override string CustomerServiceInfoMail { get; set; } = "info@market-e.example";
        public override int TotorialPageCount { get; set; } = 4;
        public override bool ShowAboutPage { get; set; } = true;

        /// <summary>
        /// Default deger sadece. Acilisda dilden dolayı sorun yasanmasın diye
        /// </summary>
        public override string DefaultLanguage
        {
            // Only the getter is overridden, so a value assigned through the inherited setter is
            // never returned. Each read checks the current culture again. Turkish and US English
            // pass through, and any other culture falls back to Turkish: with mk-MK current, the
            // result is "tr-TR".
            get
            {
                // Cultures are compared by name, such as "en-US".
                if (CrossMultilingual.Current.CurrentCultureInfo.Name.Equals(new CultureInfo("tr-TR").Name))
                    return new CultureInfo("tr-TR").Name;
                else if (CrossMultilingual.Current.CurrentCultureInfo.Name.Equals(new CultureInfo("en-US").Name))
                    return new CultureInfo("en-US").Name;
                else
                    return new CultureInfo("tr-TR").Name;
            }
        }

        /// <summary>
        /// Multi language app
        /// </summary>
        public override bool IsMultiLanguageEnabled { get; set; } = true;

        #region Links
        /// <summary>
        /// FAQ url 
        /// </summary>
        public override string FAQ_URL_tr { get; set; } = "http://203.0.113.26:8024/frequentlyaq-tr";
        public override string FAQ_URL_en { get; set; } = "http://203.0.113.26:8024/frequentlyaq-eng";
        /// <summary>
        /// The Macedonian key reuses the English page, as every _mk link below does.
        /// </summary>
        public override string FAQ_URL_mk { get; set; } = "http://203.0.113.26:8024/frequentlyaq-eng";


        /// <summary>
        /// Privacy url
        /// </summary>
        public override string PrivacyPolicy_URL_tr { get; set; } = "http://203.0.113.26:8024/privacy-tr";
        public override string PrivacyPolicy_URL_mk { get; set; } = "http://203.0.113.26:8024/privacy-eng";
        public override string PrivacyPolicy_URL_en { get; set; } = "http://203.0.113.26:8024/privacy-eng";

        /// <summary>
        /// How to use 
        /// </summary>
        public override string HowToUse_URL_tr { get; set; } = "http://203.0.113.26:8024/howtouse-tr";
        public override string HowToUse_URL_mk { get; set; } = "http://203.0.113.26:8024/howtouse-eng";
        public override string HowToUse_URL_en { get; set; } = "http://203.0.113.26:8024/howtouse-eng";


        /// <summary>
        /// Hakkımızda
        /// </summary>
        public override string AboutUs_URL_tr { get; set; } = "http://203.0.113.26:8024/aboutus-tr";
        public override string AboutUs_URL_en { get; set; } = "http://203.0.113.26:8024/aboutus-eng";
        public override string AboutUs_URL_mk { get; set; } = "http://203.0.113.26:8024/aboutus-eng";

        /// <summary>
        /// Contact Us
        /// </summary>
        public override string ContactUs_URL_tr { get; set; } = "http://203.0.113.26:8024/contactus-tr";
        public override string ContactUs_URL_mk { get; set; } = "http://203.0.113.26:8024/contactus-eng";
        public override string ContactUs_URL_en { get; set; } = "http://203.0.113.26:8024/contactus-eng";
        #endregion
    }
}
