/*
 * Returns the customer GUID that the following password recovery SMS step needs.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class PasswordRecoverySmsResponseModel : BaseResponInfoModel
    {
        public string CustomerGuid { get; set; }
    }
}
