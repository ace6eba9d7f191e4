/*
 * Products for one carousel widget, with its content type, title, id and total count. Assigning
 * Products computes every item's PercentageDiff from OldPrice and Price.
 */
using System.Collections.Generic;
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models.Response
{
    public class WidgetContentByCarouselIdResponseModel : BaseResponInfoModel
    {
        public List<ProductModel> _Products;

        public List<ProductModel> Products
        {
            get
            {
                return _Products;
            }
            // The same per-item step as in the search response; assigning _Products directly
            // leaves PercentageDiff unset.
            set
            {
                _Products = value;
                _Products.ForEach(c =>
                    c.PercentageDiff = Utils.calculatePercentageDiff(c.OldPrice, c.Price));
            }
        }
        public string ContentType { get; set; }
        public string Title { get; set; }
        public int CarouselId { get; set; }
        public int TotalCount { get; set; }
    }
}
