/*
 * Supplies the sort choices shown to the user, pairing each SortType's integer value with its
 * localized label. All builds the seven-entry list once, on first access, and returns that same
 * list afterwards. GetItemName maps a single SortType to its label text.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Helpers
{
    class SortHelper
    {
        /// <summary>
        /// Null until All is first read; after that it holds the single shared list, so labels are
        /// localized at that moment and are not rebuilt if the language changes later.
        /// </summary>
        private static List<SortHelper> _allItems;

        public int ItemId { get; set; }
        public string ItemName { get; set; }
        /// <summary>
        /// Entries keep the order listed below, and callers get the same List instance each time,
        /// so any change one caller makes to it is seen by later callers.
        /// </summary>
        public static List<SortHelper> All
        {
            get
            {
                if (_allItems == null)
                {
                    // The ItemId values are not consecutive (0, 5, 6, 10, 11, 15, 20); each is the
                    // value of the SortType named on its line.
                    _allItems = new List<SortHelper>() {
                        new SortHelper() { ItemId = (int)SortType.Position, ItemName = GetItemName(SortType.Position)},
                        new SortHelper() { ItemId = (int)SortType.SortAZ, ItemName = GetItemName(SortType.SortAZ)},
                        new SortHelper() { ItemId = (int)SortType.SortZA, ItemName = GetItemName(SortType.SortZA)},
                        new SortHelper() { ItemId = (int)SortType.SortPriceIncreasing, ItemName = GetItemName(SortType.SortPriceIncreasing)},
                        new SortHelper() { ItemId = (int)SortType.SortPriceDecreasing, ItemName = GetItemName(SortType.SortPriceDecreasing)},
                        new SortHelper() { ItemId = (int)SortType.CreatedOn, ItemName = GetItemName(SortType.CreatedOn)},
                        new SortHelper() { ItemId = (int)SortType.DiscountDesc, ItemName = GetItemName(SortType.DiscountDesc)}
                    };
                }
                return _allItems;
            }
        }

        /// <summary>
        /// Any SortType without a case here, such as a value cast from an unlisted integer, returns
        /// an empty string rather than throwing.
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
