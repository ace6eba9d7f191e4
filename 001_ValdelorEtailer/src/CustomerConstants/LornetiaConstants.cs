/*
 * Settings for a storefront that sets its REST address, info mail, six tutorial pages and store
 * links, and turns push notifications on. Every other value, including the default language, comes
 * from DefaultConstants.
 */
namespace Valdelor.Etailer.CustomerConstants
{
    class LornetiaConstants : DefaultConstants
    {
        public override bool IsTestApp { get; set; } = false;
        public override string RestUrl { get; set; } = "https://online.market-c.example/";
        public override string CustomerServiceInfoMail { get; set; } = "info@market-c.example";
        public override int TotorialPageCount { get; set; } = 6;
        public override string AndroidStoreUrl { get; set; } = "https://play.google.com/store/apps/details?id=com.example.marketc&gl=TR";
        public override string IosStoreUrl { get; set; } = "https://apps.apple.com/tr/app/market-c/id0000000003?l=tr";
        public override bool IsPushNotificationEnabled { get; set; } = true;


    }
}
