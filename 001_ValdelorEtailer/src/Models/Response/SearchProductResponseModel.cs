/*
 * Product search result with the filters and price range for the UI. Assigning Products fills in
 * each item's PercentageDiff, so every list is ready to show.
 */
using System.Collections.Generic;
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models.Response
{
    public class SearchProductResponseModel : BaseResponInfoModel
    {
        public List<ProductModel> _Products;
        public List<ProductModel> Products { get
            {
                return _Products;
            }
            // Runs calculatePercentageDiff(OldPrice, Price) once per item on assignment. Writing
            // _Products directly bypasses it.
            set
            {
                _Products = value;
                _Products.ForEach(c =>
                    c.PercentageDiff = Utils.calculatePercentageDiff(c.OldPrice, c.Price));
            }
        }
        public List<FilterItemModel> Manufacturers { get; set; }
        public List<FilterItemModel> Categories { get; set; }
        /// <summary>
        /// Total number of matches, which can be larger than the number of items in Products.
        /// </summary>
        public int TotalRecord { get; set; }
        public float MinPrice { get; set; }
        public float MaxPrice { get; set; }
    }
}
