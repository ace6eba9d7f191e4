/*
 * Response carrying customer settings, plus the inherited status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class CustomerSettingsResponseModel : BaseResponInfoModel
    {
        public CustomerSettingsModel CustomerSettings { get; set; }
    }
}
