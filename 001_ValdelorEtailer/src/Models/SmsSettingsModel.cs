/*
 * SMS settings for a customer flow: whether validation is on, how long a code is valid, and the
 * GUID, phone and email it applies to.
 */
namespace Valdelor.Etailer.Models
{
    public class SmsSettingsModel
    {
        public bool SmsValidationEnable { get; set; }
        public int SmsValidityTime { get; set; }
        public string CustomerGuid { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
