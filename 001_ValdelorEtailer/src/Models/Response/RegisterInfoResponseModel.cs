/*
 * Customer data for the registration form, with one text body and one enabled flag for each
 * agreement or consent (privacy policy, membership contract, privacy notice, explicit consent,
 * commercial messages). The screen can then show or hide each one.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class RegisterInfoResponseModel : BaseResponInfoModel
    {
        public CustomerModel CustomerInfo { get; set; }
        public bool AcceptPrivacyPolicyEnabled { get; set; }
        public string AcceptPrivacyPolicyBody { get; set; }
        public string AcceptMemberShipContractBody { get; set; }
        public bool AcceptMemberShipContractEnabled { get; set; }
        public string AcceptPrivacyNoticeBody { get; set; }
        public bool AcceptPrivacyNoticeEnabled { get; set; }
        public string AcceptExplicitConsentBody { get; set; }
        public bool AcceptExplicitConsentEnabled { get; set; }
        public string AcceptCommercialMessagePermissionBody { get; set; }
        public bool AcceptCommercialMessagePermissionEnabled { get; set; }
    }
}
