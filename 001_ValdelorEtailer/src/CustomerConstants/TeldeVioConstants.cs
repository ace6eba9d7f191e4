/*
 * Settings for a storefront with four tutorial pages, store links and push notifications. It
 * repeats the base CartType value and changes the scaled-product multiplier.
 */
namespace Valdelor.Etailer.CustomerConstants
{
    class TeldeVioConstants : DefaultConstants
    {
        public override bool IsTestApp { get; set; } = false;
        public override string RestUrl { get; set; } = "https://www.market-d.example/";
        public override string CustomerServiceInfoMail { get; set; } = "info@market-d.example";
        public override int TotorialPageCount { get; set; } = 4;
        public override string CartType { get; set; } = "Sodexo";
        public override string AndroidStoreUrl { get; set; } = "https://play.google.com/store/apps/details?id=com.example.marketd&gl=TR";
        public override string IosStoreUrl { get; set; } = "https://apps.apple.com/tr/app/market-d/id0000000004";
        public override bool IsPushNotificationEnabled { get; set; } = true;
        /// <summary>
        /// Raises the multiplier from the base 0.1 to 0.5, five times the base value.
        /// </summary>
        public override decimal MultiplierOfScaledProduct { get; set; } = System.Convert.ToDecimal(0.5);
    }
}
