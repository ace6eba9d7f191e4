/*
 * Response that wraps the details of one address, next to the shared status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class AddressDetailResponseModel : BaseResponInfoModel
    {
        public AddressModel Address { get; set; }
    }
}
