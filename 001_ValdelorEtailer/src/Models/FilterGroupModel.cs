/*
 * Holds product-filter state. It keeps the available manufacturers and categories with product
 * counts, the price bounds, the record total, and the current selections, both as id lists and as
 * SelectableBaseItemModel lists. ClearAllSelections puts the category and manufacturer ids back to
 * the pre-selected ids and zeroes the chosen price range.
 */
using System.Collections.Generic;

namespace Valdelor.Etailer.Models
{
    public class FilterGroupModel
    {
        public List<FilterItemModel> Manufacturers { get; set; }

        public List<FilterItemModel> Categories { get; set; }

        public int TotalRecord { get; set; }

        public float MinPrice { get; set; }
        public float MaxPrice { get; set; }

        /// <summary>
        /// Zero in both fields is the cleared state that ClearAllSelections restores.
        /// </summary>
        public float SelectedPriceMin = 0;
        public float SelectedPriceMax = 0;

        public bool ShowJustPromotions { get; set; }


        public List<int> SelectedCategoryIds = new List<int>();
        public List<int> PreSelectedCategoryIds = new List<int>();

        public List<int> PreSelectedManufacturerIds = new List<int>();
        public List<int> SelectedManufacturerIds = new List<int>();

        public List<int> SelectedPriceRengeIds = new List<int>();

        public List<SelectableBaseItemModel>  SelectedCategories = new List<SelectableBaseItemModel>();
        public List<SelectableBaseItemModel> SelectedManufacturers = new List<SelectableBaseItemModel>();
        public List<SelectableBaseItemModel> SelectedPriceRenges = new List<SelectableBaseItemModel>();

        public void ClearAllSelections()
        {
            SelectedCategoryIds = new List<int>();
            // After this, SelectedCategoryIds and PreSelectedCategoryIds are the same list object,
            // so adding to one also changes the other; the same holds for the manufacturer ids
            // below.
            SelectedCategoryIds = PreSelectedCategoryIds;

            SelectedManufacturerIds = PreSelectedManufacturerIds;

            // New empty lists replace the old ones rather than emptying them, so any code still
            // holding the previous list references keeps their old contents.
            SelectedPriceRengeIds = new List<int>();

            SelectedCategories = new List<SelectableBaseItemModel>();
            SelectedManufacturers = new List<SelectableBaseItemModel>();
            SelectedPriceRenges = new List<SelectableBaseItemModel>();

            SelectedPriceMin = 0;
            SelectedPriceMax = 0;
        }

    }

    public class FilterItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ProductCount { get; set; }
    }
}
