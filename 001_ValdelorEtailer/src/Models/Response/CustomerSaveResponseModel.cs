/*
 * Response to saving a customer. It returns the new id and GUID, plus whether an SMS check follows
 * and how long its code stays valid.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class CustomerSaveResponseModel : BaseResponInfoModel
    {
        public int CustomerId { get; set; }
        public bool SmsValidationEnable { get; set; }
        public int SmsValidityTime { get; set; }
        public string CustomerGuid { get; set; }
    }
}
