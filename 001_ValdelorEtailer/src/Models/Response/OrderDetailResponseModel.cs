/*
 * Response that wraps one order's detail, plus the inherited status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class OrderDetailResponseModel : BaseResponInfoModel
    {
        public OrderDetailModel OrderDetail { get; set; }
    }
}
