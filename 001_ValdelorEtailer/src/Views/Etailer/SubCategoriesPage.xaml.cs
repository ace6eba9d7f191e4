/*
 * Shows the subcategories of one category, plus a strip of categories fetched by that category's
 * ParentId in which the current category is highlighted and centred. The constructor records the
 * starting category, and the first OnAppearing starts both loads without awaiting them, each
 * wrapped so the activity indicator runs while it works. Tapping an item in the strip switches
 * this page to that category in place and reloads its subcategories. Tapping a subcategory fetches
 * that item's own children: none opens a ProductListPage, otherwise a new SubCategoriesPage is
 * pushed.
 */
using System.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubCategoriesPage : ContentPage
    {
        CategoryViewModel SubCategoriesViewModel;
        CategoryViewModel ParentCategoriesViewModel;
        /// <summary>
        /// The category whose subcategories are shown; it changes when an item in the strip is
        /// tapped.
        /// </summary>
        CategoryModel SelectedParentCategory;
        /// <summary>
        /// The id whose subcategory response is still wanted; GetSubCategoriesAsync compares
        /// against it to drop responses for a category that is no longer selected.
        /// </summary>
        int SubCategoriesParentId;
        /// <summary>
        /// Cleared after the first appearance, so coming back from a pushed page does not fetch
        /// both lists again.
        /// </summary>
        bool FirstLoad = true;
        public SubCategoriesPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
        }
        /// <summary>
        /// The category must not be null, because its Id, ParentId and Name are read here and in
        /// OnAppearing.
        /// </summary>
        public SubCategoriesPage(CategoryModel category) : this()
        {
            this.SubCategoriesParentId = category.Id;
            this.SelectedParentCategory = category;
            SetTitle(SelectedParentCategory.Name);
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Both fetches start at once and are not awaited, because the wrappers are async void.
            if (FirstLoad) {
                GetSubCategories(SubCategoriesParentId);
                GetParentCategories(SelectedParentCategory.ParentId);
            }

            FirstLoad = false;
        }

        /// <summary>
        /// Sets the indicator on the main thread, awaits the fetch, then clears the indicator;
        /// callers cannot await it or catch its exceptions.
        /// </summary>
        private async void GetSubCategories(int subCategoriesParentId) {
             Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    indicator.IsRunning = true;
                });
                await GetSubCategoriesAsync(subCategoriesParentId);
               Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    indicator.IsRunning = false;
                });
        }

         private async void GetParentCategories(int selectedParentCaretoryParentId) {
             Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    indicator.IsRunning = true;
                });
                await GetParentCategoriesAsync(selectedParentCaretoryParentId);
               Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    indicator.IsRunning = false;
                });
        }

        private async System.Threading.Tasks.Task GetSubCategoriesAsync(int subCategoriesParentId)
        {
            var categories = await CategoryHelper.GetInstance.GetSubCategories(subCategoriesParentId);
            // If the user taps category 5 and then 7 before the first response arrives, the
            // response for 5 is discarded here.
            if (subCategoriesParentId != SubCategoriesParentId)
                return;
            if (categories != null)
            {
                
                SubCategoriesViewModel = new CategoryViewModel(categories);
                SubCategoryListView.BindingContext = SubCategoriesViewModel;
                // A category with no subcategories is treated as a leaf, so its product list is
                // pushed instead.
                if (categories.Count == 0)
                {
                    await Shell.Current.Navigation.PushAsync(new ProductListPage(SelectedParentCategory));
                }
            }
            else
            {
                // A null response leaves the list bound to an empty collection.
                SubCategoriesViewModel = new CategoryViewModel(new System.Collections.Generic.List<CategoryModel>());
                SubCategoryListView.BindingContext = SubCategoriesViewModel;
            }
        }

        private async System.Threading.Tasks.Task GetParentCategoriesAsync(int selectedParentCaretoryParentId)
        {
            var parentCategories = await CategoryHelper.GetInstance.GetParentCategories(selectedParentCaretoryParentId);
            if (parentCategories != null)
            {
                
                ParentCategoriesViewModel = new CategoryViewModel(parentCategories);
                ParentCategoryCollectionView.BindingContext = ParentCategoriesViewModel;
                // Marks the current category as selected in the strip's view model.
                ParentCategoriesViewModel.UpdateSelection(SelectedParentCategory);

                // Centres the current category after a 200 ms delay, without animation on the
                // first load.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedScrollAsync(200, false);
                });
            }
            else
            {
                ParentCategoriesViewModel = new CategoryViewModel(new System.Collections.Generic.List<CategoryModel>());
                ParentCategoryCollectionView.BindingContext = ParentCategoriesViewModel;
            }
        }

        public async System.Threading.Tasks.Task DelayedScrollAsync(int delay, bool scrollWithAnimation)
        {
            await System.Threading.Tasks.Task.Delay(delay);
            var item =  System.Linq.Enumerable.FirstOrDefault(ParentCategoriesViewModel.Categories, m => m.Id == SelectedParentCategory.Id);
            ParentCategoryCollectionView.ScrollTo(item, position: ScrollToPosition.Center, animate: scrollWithAnimation);
        }
        async void OnCollectionViewSelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            var previousSelection = e.PreviousSelection.FirstOrDefault();
            var selection = e.CurrentSelection.FirstOrDefault() as CategoryModel;
            // Only single-selection mode is handled; other modes ignore taps.
            if (ParentCategoryCollectionView.SelectionMode == SelectionMode.Single)
            {
                if (selection != null)
                {
                    // Stores the tapped id in the shared CategoryHelper instance.
                    CategoryHelper.GetInstance.SelectedParentCategoryId = selection.Id;
                    ParentCategoriesViewModel.UpdateSelection(selection);
                    SubCategoriesParentId = selection.Id;
                    SelectedParentCategory = selection;
                    SetTitle(SelectedParentCategory.Name);
                    // Clearing the selection lets the same item be tapped again; the event this
                    // raises has a null selection and is skipped by the null check.
                    ParentCategoryCollectionView.SelectedItem = null;
                    GetSubCategories(SubCategoriesParentId);
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedScrollAsync(200, true);
                        
                    });
                }
            }
        }

        public void SetTitle(string value)
        {
            this.Title = value;
        }

        async void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item is read from the list itself rather than from the event arguments.
            var selectedItem = (CategoryModel)SubCategoryListView.SelectedItem;
            if (SubCategoryListView.SelectionMode == SelectionMode.Single)
            {
                if (selectedItem != null)
                {
                    // Resetting the selection re-raises this event with null, which the check
                    // above ignores.
                    SubCategoryListView.SelectedItem = null;
                    // The tapped item's children are fetched only to choose the next page: none
                    // opens its product list, some open a deeper SubCategoriesPage, and a null
                    // result does nothing.
                    var categories = await CategoryHelper.GetInstance.GetSubCategories(selectedItem.Id);
                    if (categories != null)
                    {
                        if (categories.Count == 0)
                        {
                            await Shell.Current.Navigation.PushAsync(new ProductListPage(selectedItem));
                        }
                        else
                        {
                            CategoryHelper.GetInstance.SelectedParentCategoryId = selectedItem.Id;
                            await Shell.Current.Navigation.PushAsync(new SubCategoriesPage(selectedItem));
                        }
                    }
                }
            }
        }
    }
}
