/*
 * Internal response that returns the id of a saved address.
 */
namespace Valdelor.Etailer.Models.Response
{
    internal class SaveAddressResponseModel : BaseResponInfoModel
    {
        public int AddressId { get; set; }
    }
}
