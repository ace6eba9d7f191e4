/*
 * Response that wraps one shopping list with its products.
 */
namespace Valdelor.Etailer.Models.Response
{
    public class ShoppingListDetailResponseModel : BaseResponInfoModel
    {
        public ShoppingListModel ShoppingList { get; set; }

    }
}
