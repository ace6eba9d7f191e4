using System.Collections.Generic;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// What to do when an ordered product is missing; the value is sent with the cart update.
    /// </summary>
    public enum AlternativeProductOptions
    {
        None = 0,
        ReplaceWithSimilar = 1,
        CallMe = 2,
        RemoveProduct = 3
    }

    class AlternativeProductOptionsHelper
    {
        /// <summary>
        /// Built once and kept until CleanItems, so names stay in the language of the first access.
        /// </summary>
        private static List<AlternativeProductOptionsHelper> _allItems;

        public int ItemId { get; set; }
        public string ItemName { get; set; }
        public static List<AlternativeProductOptionsHelper> All
        {
            get
            {
                if (_allItems == null)
                {
                    _allItems = new List<AlternativeProductOptionsHelper>() {
                        new AlternativeProductOptionsHelper() { ItemId = (int)AlternativeProductOptions.ReplaceWithSimilar, ItemName = GetItemName(AlternativeProductOptions.ReplaceWithSimilar)},
                        new AlternativeProductOptionsHelper() { ItemId = (int)AlternativeProductOptions.CallMe, ItemName = GetItemName(AlternativeProductOptions.CallMe)},
                        new AlternativeProductOptionsHelper() { ItemId = (int)AlternativeProductOptions.RemoveProduct, ItemName = GetItemName(AlternativeProductOptions.RemoveProduct)}
                    };
                }
                return _allItems;
            }
        }

        public static string GetItemName(AlternativeProductOptions _Type)
        {
            return _Type == AlternativeProductOptions.None ? "" : LocalizationHelper.GetString("AlternativeProductOptions." + _Type);
        }

        public static void CleanItems()
        {
            _allItems = null;
        }
    }
}
