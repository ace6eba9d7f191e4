using Valdelor.Etailer.Helpers;
using System;
using System.Globalization;

namespace Valdelor.Etailer.CustomerConstants
{
    public class DefaultConstants
    {
        /// <summary>
        /// App in gerçek ya da test Apisine bağlanmasını sağlar.
        /// </summary>
        public virtual bool IsWebServiceNew { get; set; } = false;//false test, true-product
        /// <summary>
        /// Tutorial Sayfasındaki tutorial sayisi api ya da base den cektigimiz icin gerek kalmadi diye dusunuyorum ama umudumu kaybetmiyorum kalmadi.
        /// </summary>
        public virtual int TotorialPageCount { get; set; }
        /// <summary>
        /// Rest Url bilgisi
        /// </summary>
        public virtual string RestUrl { get; set; } = "";
        /// <summary>
        /// Tutorial sayfasının anamenüden önce açılma işlemi değerlendiriliyor
        /// </summary>
        public virtual bool ShowTutorialPage { get; set; } = true;
        /// <summary>
        /// Splash screen ekranının gözükme isteminde kullanılır.
        /// </summary>
        public virtual bool ShowSplashScreenPage { get; set; } = true;
        /// <summary>
        /// Para birimi değeri
        /// </summary>
        public virtual string CurrentCurrencySymbol { get; set; } = "₺";
        /// <summary>
        /// Bize yazmak için kullanılıyor sizi bilgilendirmek için
        /// </summary>
        public virtual string CustomerServiceInfoMail { get; set; } = "";
        /// <summary>
        /// Whatsapp için müşteri hizmetleri numarası kullanılıyor.
        /// </summary>
        public virtual string WhatsappPhone { get; set; }
        /// <summary>
        /// Whatsapp uygulamasının platforma göre paket adı.
        /// </summary>
        public virtual string WhatsappPackageName { get; set; }
        /// <summary>
        /// Telefon uzunluğunu ayarlıyoruz.
        /// </summary>
        public virtual int PhoneMinLength { get; set; } = 15;
        /// <summary>
        /// Telefon maskesi Turkiye de
        /// </summary>
        public virtual string MobilePhoneMask { get; set; } = "(5XX) XXX XX XX";
        /// <summary>
        /// Telefon Maskesi.
        /// </summary>
        public virtual string PhoneMask { get; set; } = "(XXX) XXX XX XX";
        /// <summary>
        /// Telefon Maskesi.
        /// </summary>
        public virtual string Mask { get; set; } = "(###) ### ## ##";
        /// <summary>
        /// Default Dil Seçeneği
        /// </summary>
        public virtual string DefaultLanguage { get; set; } = new CultureInfo("tr-TR").Name;
        /// <summary>
        /// Test reasonu onemli
        /// </summary>
        public virtual bool IsTestApp { get; set; } = false;
        /// <summary>
        /// Harita kullanımının açık olup olmadığı.
        /// </summary>
        public virtual bool IsMapEnable { get; set; }
        /// <summary>
        /// Bu Cart tipi değiskeni müsteri bazında bir resim tutuyor, cartin yanında gözüken resim şimdilik sodexonun.
        /// </summary>
        public virtual string CartType { get; set; } = "Sodexo";
        /// <summary>
        /// International Musterilere destek amacıyla cartdan basket a gecerken kredi karti kurallarının calismayacagı bir constant
        /// </summary>
        public virtual bool IsCheckAggreament { get; set; } = false;
        /// <summary>
        /// Item da urun kotasının nasıl ölceklendiğini gösterir.
        /// </summary>
        public virtual decimal MultiplierOfScaledProduct { get; set; } = Convert.ToDecimal(0.1);

        /// <summary>
        /// About sayfası müşteriye özel olduğundan base e yoluyoruz.
        /// </summary>
        public virtual bool ShowAboutPage { get; set; } = false;

        /// <summary>
        /// Çoklu dil desteği
        /// </summary>
        public virtual bool IsMultiLanguageEnabled { get; set; } = false;
        #region MarketPlace
        /// <summary>
        /// PazarYeri Listesindeki Id
        /// </summary>
        public virtual int MarketPlaceId { get; set; } = -1;
        /// <summary>
        /// PazarYeri gösterilsin mi
        /// </summary>
        public virtual bool MarketPlaceIsShow { get; set; } = true;
        #endregion
        #region MultiLanguageContants
        /// <summary>
        /// FAQ url
        /// </summary>
        public virtual string FAQ_URL_tr { get; set; }
        public virtual string FAQ_URL_en { get; set; }
        public virtual string FAQ_URL_mk { get; set; }

        /// <summary>
        /// Privacy Policy Url
        /// </summary>
        public virtual string PrivacyPolicy_URL_tr { get; set; }
        public virtual string PrivacyPolicy_URL_mk { get; set; }
        public virtual string PrivacyPolicy_URL_en { get; set; }

        /// <summary>
        /// Info App url
        /// </summary>
        public virtual string HowToUse_URL_tr { get; set; }
        public virtual string HowToUse_URL_mk { get; set; }
        public virtual string HowToUse_URL_en { get; set; }

        /// <summary>
        /// About page urls
        /// </summary>
        public virtual string AboutUs_URL_tr { get; set; }
        public virtual string AboutUs_URL_en { get; set; }
        public virtual string AboutUs_URL_mk { get; set; }

        /// <summary>
        /// Contact Us 
        /// </summary>
        public virtual string ContactUs_URL_tr { get; set; }
        public virtual string ContactUs_URL_mk { get; set; }
        public virtual string ContactUs_URL_en { get; set; }


        /// <summary>
        /// App Store Header
        /// </summary>
        public virtual string AndroidStoreUrl { get; set; }
        public virtual string IosStoreUrl { get; set; }

        /// <summary>
        /// Push teknolojisi ile app uzerinden bildirimi alıp basket e düsen ürünün gözükmesi
        /// </summary>
        public virtual bool IsPushNotificationEnabled { get; set; } = false;
        #endregion
        #region MultiLanguageContants Perspesctive
        /// <summary>
        /// Mutli dil de turkce dil degeri
        /// </summary>
        public virtual CultureInfo TR_Language { get; set; } = new CultureInfo("tr-TR");

        /// <summary>
        /// Multi dil da ingilizce dil degeri
        /// </summary>
        public virtual CultureInfo EN_Language { get; set; } = new CultureInfo("en-US");

        /// <summary>
        /// Multi dil da makedon dil degeri
        /// </summary>
        public virtual CultureInfo MK_Language { get; set; } = new CultureInfo("mk-MK");
        #endregion
        #region Main Page
        /// <summary>
        /// Customer Service
        /// </summary>
        public virtual string CustomerServicePhone { get; set; } = "";
        #endregion
        #region Credit Card Options

        /// <summary>
        /// Support petlerinden dolayı appleden alert gelip app red ediyor.
        /// </summary>
        public virtual bool CreditCardWarning { get; set; } = true;

        /// <summary>
        /// Kredi Kartı Uyarısı
        /// </summary>
        public virtual string CreditCardWarningHeader { get; set; } = "CreditCardWarningHeader";
        public virtual string DebitCardWarningTitle { get; set; } = "DebitCardWarningTitle";
        public virtual string DebitCardWarningDescription { get; set; } = "DebitCardWarningDescription";
        #endregion
        #region e-arsiv

        /// <summary>
        /// E archive hyperlink urk
        /// </summary>
        public virtual string E_ArchiveUrl { get; set; } = "";
        #endregion

        /// <summary>
        /// Specified splash screen type 
        /// eg Logo or Mp4 file
        /// </summary>
        public virtual SplashScreenTypeEnum SplashScreenType { get; set; } = SplashScreenTypeEnum.Logo;
    }
}
