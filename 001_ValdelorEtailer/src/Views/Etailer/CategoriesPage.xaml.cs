/*
 * Loads the main categories once, on the page's first appearance, shows a busy indicator while
 * they load and binds them through a new view model. Picking a category clears the selection and
 * fetches that category's subcategories. It then pushes a product list for a category with none,
 * or a subcategory page after storing the parent id on the shared helper instance.
 */
using System;
using System.Collections.Generic;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CategoriesPage : ContentPage
    {
        private CategoryViewModel ViewModel { get; set; }
        /// <summary>
        /// Stays true only until the first OnAppearing, so returning to this page later does not
        /// reload.
        /// </summary>
        private bool FirstLoad = true;

        public CategoriesPage()
        {
            InitializeComponent();
            Title = LocalizationHelper.GetString("Categories");
            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Lets OnAppearing return to its caller before the load begins.
            await System.Threading.Tasks.Task.Yield();
            if (FirstLoad == true)
            {
                GetCategories();
            }
            // GetCategories is async void and is not awaited, so this may run while the load is
            // still in progress.
            FirstLoad = false;
        }

        private async void GetCategories()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            // The indicator turns off only after this await finishes.
            await GetCategoriesAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async System.Threading.Tasks.Task GetCategoriesAsync()
        {
            List<CategoryModel> categories = await CategoryHelper.GetInstance.GetMainCategories(this);
            ViewModel = new CategoryViewModel(categories);
            BindingContext = ViewModel;
        }

        private async void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CategoryModel selectedItem = (CategoryModel)CategoriesViewList.SelectedItem;
            // Clearing SelectedItem below raises this event again with a null item, which this
            // check ignores.
            if (CategoriesViewList.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                CategoriesViewList.SelectedItem = null;
                var SubCategories = await CategoryHelper.GetInstance.GetSubCategories(selectedItem.Id);
                // A null result navigates nowhere, and an empty list means the category has no
                // children.
                if (SubCategories != null)
                {
                    if (SubCategories.Count == 0)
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
