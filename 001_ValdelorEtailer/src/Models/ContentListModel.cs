/*
 * A home-page content block with its sliders, products, type, title, carousel id and total count.
 * Setting Products also fills in each product's PercentageDiff.
 */
using Valdelor.Etailer.Helpers;
using System.Collections.Generic;

namespace Valdelor.Etailer.Models
{
    public class ContentListModel
    {
        public List<SlideModel> Sliders { get; set; }

        /// <summary>
        /// Assigning this public field directly skips the PercentageDiff calculation that the
        /// Products setter performs.
        /// </summary>
        public List<ProductModel> _Products;
        public List<ProductModel> Products
        {
            get
            {
                return _Products;
            }
            set
            {
                _Products = value;
                // Each product gets Utils.calculatePercentageDiff(OldPrice, Price); a null list is
                // stored without error.
                _Products?.ForEach(c =>
                {
                    c.PercentageDiff = Utils.calculatePercentageDiff(c.OldPrice, c.Price);
                });
            }
        }
        public string ContentType { get; set; }
        public string Title { get; set; }
        public int CarouselId { get; set; }
        public int TotalCount { get; set; }
    }
}
