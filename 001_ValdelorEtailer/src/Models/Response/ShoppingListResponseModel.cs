/*
 * Response listing the customer's shopping lists.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models.Response
{
    public class ShoppingListResponseModel : BaseResponInfoModel
    {
        public List<ShoppingListModel> ShoppingList { get; set; }
    }
}
