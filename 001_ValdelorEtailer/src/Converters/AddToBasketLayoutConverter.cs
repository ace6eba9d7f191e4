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

            Task.Factory.StartNew(async () =>
            {
                productModel = await ShoppingCartHelper.GetInstance.IsProductInShoppingCart(productId, false);
            })
            .ContinueWith((task) =>
            {
                if (productModel.InBasket == true)
                    return true;
                else
                    return false;

            }, TaskScheduler.FromCurrentSynchronizationContext());
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
