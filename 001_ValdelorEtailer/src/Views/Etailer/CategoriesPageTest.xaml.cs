/*
 * Shows an activity indicator while loading the main categories into a CategoryViewModel, set as
 * the binding context, only on the page's first appearance. Selecting a category clears the
 * selection and, if it has subcategories, loads its childless category ids and records it as the
 * selected parent.
 */
using System;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPageTest : ContentPage
    {
        CategoryViewModel ViewModel;
        /// <summary>
        /// Cleared after the first OnAppearing so returning to the page does not reload.
        /// </summary>
        bool FirstLoad = true;
        public CategoriesPageTest()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("Categories");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Yielding lets base appearance handling finish before loading starts.
            await System.Threading.Tasks.Task.Yield();
            if (FirstLoad)
            {
                // Not awaited, so FirstLoad is cleared before loading finishes.
                GetCategories();
            }
            FirstLoad = false;
        }

        private async void GetCategories()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await GetCategoriesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async System.Threading.Tasks.Task GetCategoriesAsync()
        {
            var mainCategories = await CategoryHelper.GetInstance.GetMainCategories(this);
            ViewModel = new CategoryViewModel(mainCategories);

            BindingContext = ViewModel;
        }

        private async void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (CategoryModel)CategoriesViewList.SelectedItem;

            if ((CategoriesViewList.SelectionMode) == SelectionMode.Single && selectedItem != null)
            {
                // Clearing lets the same item be selected again; the resulting event arrives with
                // no selected item and is skipped by the null check.
                CategoriesViewList.SelectedItem = null;
                
                var subCategoryList = await CategoryHelper.GetInstance.GetSubCategories(selectedItem.Id);

                // Null or empty means no subcategories, so nothing is recorded.
                if (subCategoryList != null && subCategoryList.Count != 0)
                {
                    await CategoryHelper.GetInstance.GetChildlessCategoryIds(selectedItem.Id);
                    CategoryHelper.GetInstance.SelectedParentCategoryId = selectedItem.Id;
                }
            }
            
        }
    }
}
