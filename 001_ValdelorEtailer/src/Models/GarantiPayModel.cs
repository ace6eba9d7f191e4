/*
 * Carries identifiers for a payment hand-off: the order number, a payment id, merchant and
 * terminal ids, Android package and class names, and an iOS deep link.
 */
namespace Valdelor.Etailer.Models
{
    public class GarantiPayModel
    {
        /// <summary>
        /// Every backing field starts as an empty string, so each getter returns empty rather than
        /// null until it is assigned.
        /// </summary>
        private string _gpid = "";
        private string _androidPackageName = "";
        private string _androidClassName = "";
        private string _merchantId = "";
        private string _terminalId = "";
        private string iOSDeepLink = "";
        private string _orderNo = "";
        public string OrderNo { get => _orderNo; set => _orderNo = value; }
        public string GPID { get => _gpid; set => _gpid = value; }
        public string AndroidPackageName { get => _androidPackageName; set => _androidPackageName = value; }
        public string AndroidClassName { get => _androidClassName; set => _androidClassName = value; }
        public string TerminalId { get => _terminalId; set => _terminalId = value; }
        public string MerchantId { get => _merchantId; set => _merchantId = value; }
        public string IOSDeepLink { get => iOSDeepLink; set => iOSDeepLink = value; }
    }
}
