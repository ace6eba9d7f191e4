/*
 * Turns a product id into a flag for whether that product is in the shopping cart, for one-way
 * bindings. A null value gives false, and ConvertBack is not supported.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    public class AddToBasketLayoutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return false;

            long productId = System.Convert.ToInt64(value);
            CheckProductModel productModel = new Models.CheckProductModel();

            // Convert must return synchronously, so the cart lookup runs on a pool thread and
            // Result waits for it to finish.
            productModel = Task.Run(() => ShoppingCartHelper.GetInstance.IsProductInShoppingCart(productId, false)).Result;

            if (productModel.InBasket == true)
                return true;
            else
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
