/*
 * Response listing the reasons an order can be cancelled, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class OrderCancelReasonsResponseModel : BaseResponInfoModel
    {
        public List<CancelReason> ReasonList { get; set; }
    }
}
