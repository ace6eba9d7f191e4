/*
 * Result of confirming an order: the order number, optional redirect HTML, and the ids needed to
 * open an external app through an Android package and class name or an iOS deep link.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class OrderConfirmResponseModel : BaseResponInfoModel
    {
        public string OrderNo { get; set; }
        public string RedirectHtml { get; set; }
        public string GPID { get; set; }
        public string AndroidClassName { get; set; }
        public string AndroidPackageName { get; set; }
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string IOSDeepLink { get; set; }
    }
}
