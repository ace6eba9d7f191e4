/*
 * Says whether password recovery uses SMS validation and how long the code stays valid.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class PasswordRecoverySettingsResponseModel : BaseResponInfoModel
    {
        public bool SmsValidationEnable { get; set; }
        public int SmsValidityTime { get; set; }
    }
}
