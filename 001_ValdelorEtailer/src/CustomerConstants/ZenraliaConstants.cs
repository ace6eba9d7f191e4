/*
 * Settings for a storefront that skips the tutorial, shows the map, a customer service phone and
 * an e-archive link, and uses a video splash screen. Its card warning texts use suffixed values of
 * its own in place of the base ones.
 */
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.CustomerConstants
{
    internal class ZenraliaConstants : DefaultConstants
    {
        public override bool IsTestApp { get; set; } = false;
        public override string RestUrl { get; set; } = "https://www.market-a.example/";
        public override string CustomerServiceInfoMail { get; set; } = "e-ticaret@market-a.example";
        public override int TotorialPageCount { get; set; } = 2;
        /// <summary>
        /// The tutorial is turned off even though a page count of two is set above.
        /// </summary>
        public override bool ShowTutorialPage { get; set; } = false;
        public override bool ShowSplashScreenPage { get; set; } = true;
        public override string AndroidStoreUrl { get; set; } = "https://play.google.com/store/apps/details?id=com.example.marketa";
        public override string IosStoreUrl { get; set; } = "https://apps.apple.com/us/app/market-a/id0000000001";
        public override bool IsPushNotificationEnabled { get; set; } = true;
        public override bool IsMapEnable { get; set; } = true;

        public override string CustomerServicePhone { get; set; } = "0850 000 00 01";
        /// <summary>
        /// Restates the base value true, so the card warning stays on.
        /// </summary>
        public override bool CreditCardWarning { get; set; } = true;

        /// <summary>
        /// Bizim kendi kurallarimiz icin belirlemis olduk !
        /// </summary>
        public override string CreditCardWarningHeader { get; set; } = "CreditCardWarningHeader_Zenralia";
        /// <summary>
        /// Like the base defaults, which equal their property names, these values name the warning
        /// texts; the _Zenralia suffix keeps them apart from the base values.
        /// </summary>
        public override string DebitCardWarningTitle { get; set; } = "DebitCardWarningTitle_Zenralia";
        public override string DebitCardWarningDescription { get; set; } = "DebitCardWarningDescription_Zenralia";

        public override string E_ArchiveUrl { get; set; } = "https://earsiv.market-a.example/";
        /// <summary>
        /// Specified splash screen type 
        /// eg Logo or Mp4 file
        /// </summary>
        public override SplashScreenTypeEnum SplashScreenType { get; set; } = SplashScreenTypeEnum.Mp4;

    }
}
