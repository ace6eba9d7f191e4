/*
 * Response listing the delivery zones, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class DeliveryZonesResponseModel : BaseResponInfoModel
    {
        public List<DeliveryZoneModel> DeliveryZoneList { get; set; }
    }
}
