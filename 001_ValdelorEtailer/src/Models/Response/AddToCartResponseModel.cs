/*
 * Response body for adding an item to the cart, carrying the new cart total as text, the product
 * count and the customer id.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class AddToCartResponseModel : BaseResponInfoModel
    {
        public string TotalAmount { get; set; }
        public int TotalProductCount { get; set; }
        public int CustomerId { get; set; }
    }
}
