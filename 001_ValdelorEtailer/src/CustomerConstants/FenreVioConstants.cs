/*
 * Settings for a storefront with the ден currency symbol, nine-character phone masks and mk-MK as
 * the default language, with multi-language switching on. Everything else comes from
 * DefaultConstants.
 */
using Valdelor.Etailer.Helpers;
using System.Globalization;

namespace Valdelor.Etailer.CustomerConstants
{
    class FenreVioConstants : DefaultConstants
    {
        public override bool IsTestApp { get; set; } = false;
        /// <summary>
        /// Turns off the credit card warning that the base leaves on.
        /// </summary>
        public override bool CreditCardWarning { get; set; } = false;
        public override string RestUrl { get; set; } = "https://market-f.example/";
        public override string CurrentCurrencySymbol { get; set; } = "ден";
        public override string CustomerServiceInfoMail { get; set; } = "shop@market-f.example";
        public override int TotorialPageCount { get; set; } = 3;
        /// <summary>
        /// PhoneMinLength matches the mask length in characters. "7# ######" is nine characters,
        /// space included, just as the base "(###) ### ## ##" is fifteen characters against 15.
        /// </summary>
        public override int PhoneMinLength { get; set; } = 9;
        public override string MobilePhoneMask { get; set; } = "7X XXXXXX";
        public override string PhoneMask { get; set; } = "7X XXXXXX";
        public override string Mask { get; set; } = "7# ######";
        public override string DefaultLanguage { get; set; } = new CultureInfo("mk-MK").Name;
        /// <summary>
        /// CartType here is an image file name, where the base holds a plain word.
        /// </summary>
        public override string CartType { get; set; } = "sodexo.jpg";
        public override string AndroidStoreUrl { get; set; } = "https://play.google.com/store/apps/details?id=com.example.marketf&gl=TR";
        public override string IosStoreUrl { get; set; } = "https://apps.apple.com/tr/app/market-f/id0000000006?l=tr";

        public override bool IsMultiLanguageEnabled { get; set; } = true;

        /// <summary>
        /// Specified splash screen type 
        /// eg Logo or Mp4 file
        /// </summary>
        public override SplashScreenTypeEnum SplashScreenType { get; set; } = SplashScreenTypeEnum.Logo;

    }
}
