/*
 * Order summary response that wraps an OrderDetailModel, plus the inherited status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class GetOrderSummaryModel : BaseResponInfoModel
    {
        public OrderDetailModel OrderDetail { get; set; }
    }
}
