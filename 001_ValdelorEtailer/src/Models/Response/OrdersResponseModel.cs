/*
 * Response listing the customer's orders, plus the inherited status block.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class OrdersResponseModel : BaseResponInfoModel
    {
        public List<OrderListModel> Orders { get; set; }
    }
}
