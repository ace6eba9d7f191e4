using System.Collections.Generic;

namespace Valdelor.Etailer.Helpers
{
    class SortHelper
    {
        /// <summary>
        /// Built once and kept, so names are localized in the language active on first access;
        /// changing language afterwards leaves them unchanged.
        /// </summary>
        private static List<SortHelper> _allItems;

        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public static List<SortHelper> All
        {
            get
            {
                if (_allItems == null)
                {
                    // The ItemId values are not consecutive (0, 5, 6, 10, 11, 15, 20); they are
                    // kept apart from the enum order, so each pairing must stay as it is.
                    _allItems = new List<SortHelper>() {
                        new SortHelper() { ItemId = 0, ItemName = GetItemName(SortType.Position)},
                        new SortHelper() { ItemId = 5, ItemName = GetItemName(SortType.SortAZ)},
                        new SortHelper() { ItemId = 6, ItemName = GetItemName(SortType.SortZA)},
                        new SortHelper() { ItemId = 10, ItemName = GetItemName(SortType.SortPriceIncreasing)},
                        new SortHelper() { ItemId = 11, ItemName = GetItemName(SortType.SortPriceDecreasing)},
                        new SortHelper() { ItemId = 15, ItemName = GetItemName(SortType.CreatedOn)},
                        new SortHelper() { ItemId = 20, ItemName = GetItemName(SortType.DiscountDesc)}
                    };
                }
                return _allItems;
            }
        }

        /// <summary>
        /// An enum value without a case returns an empty string instead of throwing.
        /// </summary>
        public static string GetItemName(SortType _Type)
        {
            string response = "";
            switch (_Type)
            {

                case SortType.Position:
                    response = LocalizationHelper.GetString("SortType.Position");
                    break;
                case SortType.SortAZ:
                    response = LocalizationHelper.GetString("SortType.SortAZ");
                    break;
                case SortType.SortZA:
                    response = LocalizationHelper.GetString("SortType.SortZA");
                    break;
                case SortType.SortPriceIncreasing:
                    response = LocalizationHelper.GetString("SortType.SortPriceIncreasing");
                    break;
                case SortType.SortPriceDecreasing:
                    response = LocalizationHelper.GetString("SortType.SortPriceDecreasing");
                    break;
                case SortType.CreatedOn:
                    response = LocalizationHelper.GetString("SortType.CreatedOn"); ;
                    break;
                case SortType.DiscountDesc:
                    response = LocalizationHelper.GetString("SortType.DiscountDesc");
                    break;
                default:
                    break;
            }
            return response;
        }
    }
}
