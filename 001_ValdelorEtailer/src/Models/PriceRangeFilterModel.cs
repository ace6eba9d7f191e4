/*
 * Describes a price range whose display name is built from its bounds.
 */
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models
{
    public class PriceRangeFilterModel
    {
        public float MinPrice { get; set; }
        public float MaxPrice { get; set; }
        public int Id { get; set; }
        public string Name
        {
            get
            {
                // For bounds 10 and 20 this gives "10 - 20" followed by the current currency
                // symbol; decimals are formatted by the current culture.
                return MinPrice.ToString() + " - " + MaxPrice.ToString() + ConstantHelper.CurrentCurrencySymbol;
            }
        }

    }
}
