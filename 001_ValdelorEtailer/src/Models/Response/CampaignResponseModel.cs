/*
 * Response carrying the list of campaigns, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class CampaignResponseModel : BaseResponInfoModel
    {
        public List<CampaignModel> Campaigns { get; set; }
    }
}
