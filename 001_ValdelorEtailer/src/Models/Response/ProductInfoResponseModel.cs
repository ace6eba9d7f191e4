/*
 * Single product response. Assigning Product also fills in its PercentageDiff from OldPrice and
 * Price, so the product is ready to show.
 */
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models.Response
{
    public class ProductInfoResponseModel : BaseResponInfoModel
    {
        public ProductModel _Product;
        public ProductModel Product
        {
            get =>  _Product;
            // The diff is computed at assignment time; later changes to OldPrice or Price do not
            // update it. Assigning the public _Product field skips this step.
            set
            {
                _Product = value;
                _Product.PercentageDiff = Utils.calculatePercentageDiff(_Product.OldPrice, _Product.Price);
            }
        }
    }
}
