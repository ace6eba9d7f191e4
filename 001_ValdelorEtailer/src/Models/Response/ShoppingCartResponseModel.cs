/*
 * Response that wraps the full shopping cart, plus the inherited status block.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class ShoppingCartResponseModel : BaseResponInfoModel
    {
        public ShoppingCartModel Cart { get; set; }
    }
}
