/*
 * Response that carries address form settings together with the shared status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class AddressSettingsResponseModel : BaseResponInfoModel
    {
        public AddressSettingsModel AddressSettings { get; set; }
    }
}
