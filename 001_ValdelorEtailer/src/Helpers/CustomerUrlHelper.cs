/*
 * Maps a kind of customer page to its link for the language saved in preferences. The culture
 * string read under the language-culture key picks the Turkish or Macedonian constant, and any
 * other culture, including none saved, picks the English one.
 */
namespace Valdelor.Etailer.Helpers
{
    public static class CustomerUrlHelper
    {
        /// <summary>
        /// Kinds of customer information page; each has its own set of three localized link
        /// constants.
        /// </summary>
        public enum CustomerUrlType
        {
            FAQ,
            PrivacyPolicy,
            HowToUse,
            AboutUs,
            ContactUs,
        }

        /// <summary>
        /// A two-level switch: the outer one picks the page kind and the inner one the language.
        /// For example, ContactUs with a saved culture of "mk-MK" returns
        /// ConstantHelper.ContactUs_URL_mk, while "tr" alone or "en-US" falls to ContactUs_URL_en,
        /// because only the exact strings "tr-TR" and "mk-MK" match.
        /// </summary>
        public static string GetUrlWithLanguage(CustomerUrlType mode)
        {
            // Read on each call, so a language change takes effect on the next lookup; a null
            // culture falls through every inner switch to its default branch.
            string culture = Utils.GetStringPreferences(Services.Constants.keyLanguageCulture);
            // Stays empty only when mode is a value outside the five named members, such as an
            // integer cast to the enum.
            string url = string.Empty;

            switch (mode)
            {
                case CustomerUrlType.FAQ:
                    switch (culture)
                    {
                        case "tr-TR":
                            url = ConstantHelper.FAQ_URL_tr;
                            break;
                        case "mk-MK":
                            url = ConstantHelper.FAQ_URL_mk;
                            break;
                        default:
                            url = ConstantHelper.FAQ_URL_en;
                            break;
                    }
                    break;
                case CustomerUrlType.PrivacyPolicy:
                    switch (culture)
                    {
                        case "tr-TR":
                            url = ConstantHelper.PrivacyPolicy_URL_tr;
                            break;
                        case "mk-MK":
                            url = ConstantHelper.PrivacyPolicy_URL_mk;
                            break;
                        default:
                            url = ConstantHelper.PrivacyPolicy_URL_en;
                            break;
                    }
                    break;
                case CustomerUrlType.HowToUse:
                    switch (culture)
                    {
                        case "tr-TR":
                            url = ConstantHelper.HowToUse_URL_tr;
                            break;
                        case "mk-MK":
                            url = ConstantHelper.HowToUse_URL_mk;
                            break;
                        default:
                            url = ConstantHelper.HowToUse_URL_en;
                            break;
                    }
                    break;
                case CustomerUrlType.AboutUs:
                    switch (culture)
                    {
                        case "tr-TR":
                            url = ConstantHelper.AboutUs_URL_tr;
                            break;
                        case "mk-MK":
                            url = ConstantHelper.AboutUs_URL_mk;
                            break;
                        default:
                            url = ConstantHelper.AboutUs_URL_en;
                            break;
                    }
                    break;
                case CustomerUrlType.ContactUs:
                    switch (culture)
                    {
                        case "tr-TR":
                            url = ConstantHelper.ContactUs_URL_tr;
                            break;
                        case "mk-MK":
                            url = ConstantHelper.ContactUs_URL_mk;
                            break;
                        default:
                            url = ConstantHelper.ContactUs_URL_en;
                            break;
                    }
                    break;
            }

            return url;
        }
    }
}
