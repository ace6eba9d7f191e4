/*
 * Settings for a storefront that sets only its REST address, info mail, three tutorial pages and
 * store links. Push notifications stay off, and everything else comes from DefaultConstants.
 */
namespace Valdelor.Etailer.CustomerConstants
{
    internal class ZenvobexGidaConstants : DefaultConstants
    {
        public override bool IsTestApp { get; set; } = false;
        public override string RestUrl { get; set; } = "http://sepetim.market-b.example/";
        public override string CustomerServiceInfoMail { get; set; } = "iletisim@market-b.example";
        public override int TotorialPageCount { get; set; } = 3;
        public override string AndroidStoreUrl { get; set; } = "https://play.google.com/store/apps/details?id=com.example.marketb&gl=TR";
        public override string IosStoreUrl { get; set; } = "https://apps.apple.com/tr/app/market-b/id0000000002?l=tr";
    }
}
