/*
 * Holds six string values for notification configuration, each named as encrypted; nothing here
 * decrypts or checks them.
 */
namespace Valdelor.Etailer.Models
{
    public class NotificationSettingsModel
    {
        public string EncryptedSettingList { get; set; }
        public string EncryptedApiKey { get; set; }
        public string EncryptedSenderId { get; set; }
        public string EncryptedConfigVersion { get; set; }
        public string EncryptedFromId { get; set; }
        public string EncryptedApiEndpoint { get; set; }
    }
}
