/*
 * Holds a fixed table of twenty price bands, with ids 1 to 20 and limits from 0 to 1,000,000, and
 * converts between price bounds and band ids. getFiltersInRange maps a min and max price to the
 * run of bands that covers them, and getMinPriceInRange and getMaxPriceInRange map a set of band
 * ids back to the outer price limits. Neighbouring bands share their edge value, so a price such
 * as 25 lies in both band 1 and band 2, and each lookup takes the lower band because it matches
 * first.
 */
using System.Collections.Generic;
using System.Linq;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;

namespace Valdelor.Etailer.Helpers
{
    public class PriceFilterHelper
    {
        /// <summary>
        /// Built on the first read of All and then returned to every caller as the same list
        /// instance.
        /// </summary>
        private static List<PriceRangeFilterModel> _allItems;
        public static List<PriceRangeFilterModel> All
        {
            get
            {
                if (_allItems == null)
                {
                    _allItems = new List<PriceRangeFilterModel>
                {
                    new PriceRangeFilterModel { Id = 1, MinPrice = 0, MaxPrice = 25.00f },
                    new PriceRangeFilterModel { Id = 2, MinPrice = 25, MaxPrice = 50.00f },
                    new PriceRangeFilterModel { Id = 3, MinPrice = 50, MaxPrice = 75.00f },
                    new PriceRangeFilterModel { Id = 4, MinPrice = 75, MaxPrice = 100.00f },
                    new PriceRangeFilterModel { Id = 5, MinPrice = 100, MaxPrice = 150.00f },
                    new PriceRangeFilterModel { Id = 6, MinPrice = 150, MaxPrice = 200.00f },
                    new PriceRangeFilterModel { Id = 7, MinPrice = 200, MaxPrice = 250.00f },
                    new PriceRangeFilterModel { Id = 8, MinPrice = 250.00f, MaxPrice = 500.00f },
                    new PriceRangeFilterModel { Id = 9, MinPrice = 500.00f, MaxPrice = 750.00f },
                    new PriceRangeFilterModel { Id = 10, MinPrice = 750, MaxPrice = 1000f },
                    new PriceRangeFilterModel { Id = 11, MinPrice = 1000, MaxPrice = 1500f },
                    new PriceRangeFilterModel { Id = 12, MinPrice = 1500, MaxPrice = 2000f },
                    new PriceRangeFilterModel { Id = 13, MinPrice = 2000, MaxPrice = 2500f },
                    new PriceRangeFilterModel { Id = 14, MinPrice = 2500, MaxPrice = 5000f },
                    new PriceRangeFilterModel { Id = 15, MinPrice = 5000, MaxPrice = 10000f },
                    new PriceRangeFilterModel { Id = 16, MinPrice = 10000, MaxPrice = 25000f },
                    new PriceRangeFilterModel { Id = 17, MinPrice = 25000, MaxPrice = 50000f },
                    new PriceRangeFilterModel { Id = 18, MinPrice = 50000, MaxPrice = 75000f },
                    new PriceRangeFilterModel { Id = 19, MinPrice = 75000, MaxPrice = 100000f },
                    new PriceRangeFilterModel { Id = 20, MinPrice = 100000, MaxPrice = 1000000f }
                };
                }
                return _allItems;
            }
        }
        /// <summary>
        /// Finds the first band that contains each bound and returns every band whose id lies
        /// between them, inclusive. For example, minPrice 30 and maxPrice 120 give band 2 (25–50)
        /// and band 5 (100–150), so bands 2, 3, 4 and 5 are returned. A bound of exactly 50
        /// resolves to band 2, not band 3.
        /// </summary>
        internal static List<PriceRangeFilterModel> getFiltersInRange(float minPrice, float maxPrice)
        {
            var firstFilter = All.FirstOrDefault(f => f.MinPrice <= minPrice && f.MaxPrice >= minPrice);
            var lastFilter = All.FirstOrDefault(f => f.MinPrice <= maxPrice && f.MaxPrice >= maxPrice);

            return All.Where(m => m.Id >= firstFilter.Id && m.Id <= lastFilter.Id).ToList();
        }
        /// <summary>
        /// Uses the smallest id and returns that band's lower limit, so ids {3, 7} give 50. A null
        /// or empty list gives 0.
        /// </summary>
        internal static float getMinPriceInRange(List<int> ids)
        {
            if (ids != null)
            {
                if (ids.Count > 0)
                {
                    var minId = ids.Min();
                    return All.FirstOrDefault(f => f.Id == minId).MinPrice;
                }
            }
            return 0f;
        }
        /// <summary>
        /// Uses the largest id and returns that band's upper limit, so ids {3, 7} give 250. A null
        /// or empty list gives 0.
        /// </summary>
        internal static float getMaxPriceInRange(List<int> ids)
        {
            if (ids != null)
            {
                if (ids.Count > 0)
                {
                    var maxId = ids.Max();
                    return All.FirstOrDefault(f => f.Id == maxId).MaxPrice;
                }
            }
            return 0f;
        }
    }
}
