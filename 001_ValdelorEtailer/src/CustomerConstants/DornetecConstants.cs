using Valdelor.Etailer.Helpers;
using Xamarin.Forms;

namespace Valdelor.Etailer.CustomerConstants
{
    public class DornetecConstants : DefaultConstants
    {


        public override bool IsTestApp { get; set; } = false;
        public override string RestUrl { get; set; } = "https://market-g.example/";
        public override string CustomerServiceInfoMail { get; set; } = "bilgi@market-g.example";
        public override int TotorialPageCount { get; set; } = 6;
        public override bool ShowSplashScreenPage { get; set; } = true;

        /// <summary>
        /// Whatsapp için müşteri hizmetleri numarası kullanılıyor.
        /// </summary>
        public override string WhatsappPhone { get; set; } = "05000000000";

        /// <summary>
        /// Platforma göre Whatsapp paket adı.
        /// </summary>
        public override string WhatsappPackageName
        {
            get
            {
                var package = "";
                switch (Device.RuntimePlatform)
                {
                    case Device.Android: package = "com.whatsapp"; break;
                    case Device.iOS: package = "whatsapp://"; break;
                }
                return package;
            }
        }
        /// <summary>
        /// International Musterilere destek amacıyla cartdan basket a gecerken kredi karti kurallarının calismayacagı bir constant
        /// </summary>
        public override bool IsCheckAggreament { get; set; } = true;
        public override string AndroidStoreUrl { get; set; } = "https://play.google.com/store/apps/details?id=com.example.marketg";
        public override string IosStoreUrl { get; set; } = "https://apps.apple.com/us/app/market-g/id0000000007";
        public override bool IsPushNotificationEnabled { get; set; } = true;
        public override int MarketPlaceId { get; set; } = 44;

        /// <summary>
        /// Markete gorsele göre deger gidiyor.
        /// Markete gidiyoruz.
        /// </summary>
        public override bool MarketPlaceIsShow { get; set; } = false;

        /// <summary>
        /// Specified splash screen type 
        /// eg Logo or Mp4 file
        /// </summary>
        public override SplashScreenTypeEnum SplashScreenType { get; set; } = SplashScreenTypeEnum.Logo;

    }
}
