/*
 * Runs a product filter screen over one FilterGroupModel. The page shows or hides the brand,
 * category and price sections depending on what the model offers, and summarizes the current
 * selections in labels. Each section button builds a list of selectable items marked from the
 * stored id lists. It subscribes to a MessagingCenter message named after the section, then pushes
 * a selection page. When that page replies, the handler stores the chosen items and ids in the
 * model, refreshes the labels and the clear toolbar item, and sends "FilterGroupHasBeenSet".
 * Clearing all filters and toggling the promotion checkbox send the same message with the same
 * model instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Views.Etailer.Modals;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FilterPage : ContentPage
    {
        /// <summary>
        /// Holds an empty model until the overloaded constructor replaces it, so the parameterless
        /// constructor alone leaves every section with nothing to show.
        /// </summary>
        FilterGroupModel filterGroup = new FilterGroupModel();
        public FilterPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            Title = string.Empty;
        }

        /// <summary>
        /// Runs the setup steps only after the model is assigned, because each step reads
        /// filterGroup; the summary and toolbar steps also expect the three Selected lists to be
        /// non-null.
        /// </summary>
        public FilterPage(FilterGroupModel filterGroup) : this()
        {
            this.filterGroup = filterGroup;
            SetFilterVisibility();
            SetSelectedFilterSummary();
            ShowTotalProductCount();
            SetToolBarItemVisibity();
            setPromotionSelection();

        }

        private void setPromotionSelection()
        {

            // Detaches the handler while the model value is copied in, so initializing the
            // checkbox does not broadcast a change the user never made.
            chkPromotion_Selection.CheckedChanged -= CheckBox_CheckedChanged;
            chkPromotion_Selection.IsChecked = filterGroup.ShowJustPromotions;
            chkPromotion_Selection.CheckedChanged += CheckBox_CheckedChanged;

        }

        /// <summary>
        /// Only hides sections and never shows them again; a MaxPrice of zero is taken to mean
        /// there is no price data.
        /// </summary>
        private void SetFilterVisibility()
        {
            if (filterGroup.Manufacturers.Count == 0)
            {
                pcBrands.IsVisible = false;
            }
            if (filterGroup.Categories.Count == 0)
            {
                pcCategories.IsVisible = false;
            }
            if(filterGroup.MaxPrice == 0)
            {
                pcPrices.IsVisible = false;
            }
        }
        /// <summary>
        /// Sets only the localized button caption; no product count is computed here.
        /// </summary>
        private void ShowTotalProductCount()
        {
            
            ShowProdutcsButton.Text = LocalizationHelper.GetString("ShowProducts");
        }

        private void CategoriesButton_Clicked(object sender, EventArgs e)
        {
            var categories = new List<SelectableBaseItemModel>();
            foreach (var item in filterGroup.Categories)
            {
                var categories_Item = new SelectableBaseItemModel();
                categories_Item.Id = item.Id;
                categories_Item.Name = item.Name;
                // Restores the earlier choice from the stored ids, so reopening the list shows the
                // same items checked; Data carries the item's product count for display.
                categories_Item.Selected = filterGroup.SelectedCategoryIds.Contains(item.Id);
                categories_Item.Data = item.ProductCount;

                categories.Add(categories_Item);
            }
            HandleUserfilter(categories, FilterItemType.FilterCategories);
        }

        private void PricesButton_Clicked(object sender, EventArgs e)
        {
            var priceRenges = new List<SelectableBaseItemModel>();
            // Price ranges are generated by the helper from the model's min and max rather than
            // taken from the model, and they carry no product count.
            foreach (var item in PriceFilterHelper.getFiltersInRange(this.filterGroup.MinPrice, this.filterGroup.MaxPrice))
            {
                var priceRenges_item = new SelectableBaseItemModel();
                priceRenges_item.Id = item.Id;
                priceRenges_item.Name = item.Name;
                priceRenges_item.Selected = filterGroup.SelectedPriceRengeIds.Contains(item.Id);

                priceRenges.Add(priceRenges_item);
            }
            
            HandleUserfilter(priceRenges, FilterItemType.FilterPrices);
        }

        private void BrandsButton_Clicked(object sender, EventArgs e)
        {
            var manufacturers = new List<SelectableBaseItemModel>();
            foreach (var item in filterGroup.Manufacturers)
            {
                var manufacturers_Item = new SelectableBaseItemModel();
                manufacturers_Item.Id = item.Id;
                manufacturers_Item.Name = item.Name;
                manufacturers_Item.Selected = filterGroup.SelectedManufacturerIds.Contains(item.Id);
                manufacturers_Item.Data = item.ProductCount;
                manufacturers.Add(manufacturers_Item);
            }
            HandleUserfilter(manufacturers, FilterItemType.FilterBrands);
        }

        private void SetSelectedFilterSummary()
        {
            SelectedBrandsLabel.Text = GetSelectedFitersSummary(filterGroup.SelectedManufacturers);
            SelectedPricesLabel.Text = GetSelectedFitersSummary(filterGroup.SelectedPriceRenges);
            SelectedCategoriesLabel.Text = GetSelectedFitersSummary(filterGroup.SelectedCategories);

        }

        /// <summary>
        /// Clears the selections in the model, then refreshes the toolbar item and labels before
        /// broadcasting, so listeners and the UI see the same empty state.
        /// </summary>
        private async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            filterGroup.ClearAllSelections();
            SetToolBarItemVisibity();
            SetSelectedFilterSummary();
            MessagingCenter.Send(this, "FilterGroupHasBeenSet", filterGroup);
        }
        public enum FilterItemType
        {
            FilterBrands = 0,
            FilterCategories = 1,
            FilterPrices = 2,
        }

        /// <summary>
        /// Subscribes before pushing the page so the reply is not missed; the message name is the
        /// enum name, for example "FilterBrands".
        /// </summary>
        private async void HandleUserfilter(List<SelectableBaseItemModel> filterList, FilterItemType filterItemType)
        {
            MessagingCenter.Subscribe<SelectableBaseItemModalPage, List<SelectableBaseItemModel>>(this, filterItemType.ToString(), (sender, arg) =>
            {
                // Unsubscribes first so one reply is handled once and the next opening of this
                // section can subscribe again. A null reply still unsubscribes but changes
                // nothing.
                MessagingCenter.Unsubscribe<SelectableBaseItemModalPage, List<SelectableBaseItemModel>>(this, filterItemType.ToString());
                if (arg != null)
                {
                    switch (filterItemType)
                    {
                        case FilterItemType.FilterBrands:
                            SelectedBrandsLabel.Text = GetSelectedFitersSummary(arg);
                            filterGroup.SelectedManufacturers = arg;
                            // The returned list is stored as the selection and its ids are kept
                            // alongside it; picking items with Ids 3 and 7 gives
                            // SelectedManufacturerIds of [3, 7].
                            filterGroup.SelectedManufacturerIds = arg.Select(x => x.Id).ToList();
                            break;
                        case FilterItemType.FilterCategories:
                            SelectedCategoriesLabel.Text = GetSelectedFitersSummary(arg);
                            filterGroup.SelectedCategories = arg;
                            filterGroup.SelectedCategoryIds = arg.Select(x => x.Id).ToList();
                            break;
                        case FilterItemType.FilterPrices:
                            SelectedPricesLabel.Text = GetSelectedFitersSummary(arg);
                            filterGroup.SelectedPriceRenges = arg;
                            filterGroup.SelectedPriceRengeIds = arg.Select(x => x.Id).ToList();
                            // Turns the chosen range ids into one overall price bound pair through
                            // the helper, so listeners can filter by SelectedPriceMin and
                            // SelectedPriceMax.
                            filterGroup.SelectedPriceMin = PriceFilterHelper.getMinPriceInRange(filterGroup.SelectedPriceRengeIds);
                            filterGroup.SelectedPriceMax = PriceFilterHelper.getMaxPriceInRange(filterGroup.SelectedPriceRengeIds);

                            break;

                    }
                    SetToolBarItemVisibity();
                    MessagingCenter.Send(this, "FilterGroupHasBeenSet", filterGroup);
                }
            });

            // The title key follows the section, so the selection page heading matches the button
            // that opened it.
            string pageTitle = string.Empty;
            switch (filterItemType)
            {
                case FilterItemType.FilterBrands:
                    pageTitle = LocalizationHelper.GetString("Brands");
                    break;
                case FilterItemType.FilterCategories:
                    pageTitle = LocalizationHelper.GetString("Categories");
                    break;
                case FilterItemType.FilterPrices:
                    pageTitle = LocalizationHelper.GetString("Price");
                    break;
            }

            await Shell.Current.Navigation.PushAsync(new SelectableBaseItemModalPage(filterList,pageTitle, filterItemType));
        }

        /// <summary>
        /// Shows the clear item when any brand, category or price selection exists; the promotion
        /// flag is not counted.
        /// </summary>
        private void SetToolBarItemVisibity()
        {
            if (filterGroup.SelectedPriceRenges.Count > 0
                || filterGroup.SelectedManufacturers.Count > 0
                || filterGroup.SelectedCategories.Count > 0)
            {
                ClearToolbarItem.IsVisible = true;
            }
            else
            {
                ClearToolbarItem.IsVisible = false;
            }
        }

       
        /// <summary>
        /// Shows at most two names; for example ["A", "B", "C"] gives "A, B ...", two items give
        /// "A, B", and an empty list gives an empty label.
        /// </summary>
        private string GetSelectedFitersSummary(List<SelectableBaseItemModel> arg)
        {
            if (arg.Count == 1)
            {
                return arg[0].Name;
            }
            else if (arg.Count == 2)
            {
                return arg[0].Name + ", " + arg[1].Name;
            }
            else if (arg.Count > 2)
            {
                return arg[0].Name + ", " + arg[1].Name + " ...";
            }
            else
            {
                return string.Empty;
            }
        }

        private async void ShowProductsButton_Clicked(object sender, EventArgs e)
        {
            // Only navigates back; each change was already broadcast when it was made, so nothing
            // is sent here.
            await Shell.Current.Navigation.PopAsync();
        }
        private void CheckBox_CheckedChanged(System.Object sender, Xamarin.Forms.CheckedChangedEventArgs e)
        {
            // Copies the checkbox state into the model and broadcasts at once, like the other
            // filter changes.
            filterGroup.ShowJustPromotions = this.chkPromotion_Selection.IsChecked;
            MessagingCenter.Send(this, "FilterGroupHasBeenSet", filterGroup);
        }
    }

}
