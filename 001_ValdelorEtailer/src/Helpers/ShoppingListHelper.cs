/*
 * Thin wrappers over two WebApiService shopping-list calls that turn the response into a bool,
 * showing the server's message in an alert on the given page when the response asks for it.
 */
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public static class ShoppingListHelper
    {
        
        public static async System.Threading.Tasks.Task<bool> SaveShoppingList(ContentPage contentPage, ShoppingListModel model)
        {
            var response = await WebApiService.SaveShoppingList(model);
            if (response.IsSucceed)
            {
                return true;
            }
            else if (response.ShowError)
            {
                await contentPage.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
            return false;
        }


        /// <summary>
        /// Returns true and shows a success toast when the product is added. A failure returns
        /// false with an alert only when ShowError is set, so a false result may come with no
        /// message at all.
        /// </summary>
        public static async System.Threading.Tasks.Task<bool> AddProductShoppingList(ContentPage contentPage, int shoppingListId, int productId)
        {
            var response = await WebApiService.AddProductShoppingList(shoppingListId, productId);
            if (response.IsSucceed)
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductAddToShoppingListComplete"), ToastNotificationType.Success);
                return true;
            }
            else if (response.ShowError)
            {
                await contentPage.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
            return false;
        }
    }
}
