/*
 * Shows the top-level categories and routes the user from a tapped category to a product list, or
 * to search, a barcode scan or voice search. The constructor sets up the scanner and layout.
 * OnAppearing reloads the categories only when this page is the one the Shell is presenting, then
 * binds a fresh view model. Selecting a category fetches its subcategories and opens either a
 * plain product list or one built from the subcategories and the ids from GetChildlessCategoryIds.
 * A recognized barcode pushes the detail page for that code.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.ViewModels;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllCategoriesListPage : ContentPage
    {
        CategoryViewModel ViewModel;
        ScannerHelper scannerHelper;

        public AllCategoriesListPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            // SetBarcodeScanner is not awaited, but its body runs synchronously, so the scanner
            // and its handler exist before the constructor returns.
            SetBarcodeScanner();
            Title = LocalizationHelper.GetString("Categories");
            // For this customer the layout set in XAML is replaced by a one-column vertical grid.
            if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera)
                CategoriesViewList.ItemsLayout = new GridItemsLayout(1, ItemsLayoutOrientation.Vertical);

            DependencyService.Get<Interfaces.IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, nameof(AllCategoriesListPage));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // When the page appears without being the Shell's presented page, the categories are
            // not loaded.
            if ((Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage == this)
            {
                // Yielding lets OnAppearing return before the category fetch starts.
                await Task.Yield();

                GetCategories();
            }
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

        //Fetches the all categories, binds data to view model and view model to the page
        private async Task GetCategoriesAsync()
        {
            var categories = await CategoryHelper.GetInstance.GetMainCategories(this);
            // Each load builds a new view model and rebinds the page, replacing any earlier list.
            ViewModel = new CategoryViewModel(categories);
            this.BindingContext = ViewModel;
        }


        // this method is just listener for item selected of list view control
        // we handled only the scenario of come across two level of categories, if it contains the subcategory we'll show the sub categories / otherwise we'll show the products
        private async void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
            var selectedItem = (Models.CategoryModel)CategoriesViewList.SelectedItem;

            // Setting SelectedItem to null below raises this handler again with a null item, which
            // this check ignores. Clearing it lets the same category be tapped again.
            if (CategoriesViewList.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                CategoriesViewList.SelectedItem = null;

                var SubCategories = await CategoryHelper.GetInstance.GetSubCategories(selectedItem.Id);
                // If the subcategory list is null, nothing is opened.
                if (SubCategories != null)
                {
                    if (SubCategories.Count == 0)
                        await Shell.Current.Navigation.PushAsync(new ProductListPage(selectedItem));
                    else
                    {
                        var childlessIds = await CategoryHelper.GetInstance.GetChildlessCategoryIds(selectedItem.Id);
                        // The parent id is stored on the shared helper instance before the product
                        // list page is pushed.
                        CategoryHelper.GetInstance.SelectedParentCategoryId = selectedItem.Id;
                        await Shell.Current.Navigation.PushAsync(new ProductListPage(childlessIds, SubCategories, selectedItem.Name, selectedItem));
                    }
                }
            }
        }

        private async void SearchBarClicked(object sender, EventArgs e)
        {
            var currentState = Shell.Current.CurrentState;
            // The route goes one level up from the current location and then to the search page.
            await Shell.Current.GoToAsync($"{currentState.Location}/../{nameof(SearchPage)}");
        }

        private async void BarcodeScanClicked(object sender, EventArgs e)
        {
            startBarcodeScan();
        }

        private async void SpeakToSearchClicked(object sender, EventArgs e)
        {
            var speechHelper = new SpeechToTextHelper(this, this.Navigation);
            speechHelper.StartToListen();
        }
        #region BarcodeScanner
        private void BarcodeScanned(object sender, EventArgs e)
        {
            // The cast assumes the scanner always raises its event with ScannerEventArgs.
            var args = (ScannerHelper.ScannerEventArgs)e;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // An empty or null code opens nothing.
                if (!string.IsNullOrEmpty(args.RecognizedCode))
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(args.RecognizedCode));
            });
        }
        private async void startBarcodeScan()
        {
            scannerHelper.StartBarcodeScan();
        }

        private async Task SetBarcodeScanner()
        {
            scannerHelper = new ScannerHelper(this, this.Navigation, false);
            // The handler is subscribed once for each page instance, when the page is constructed.
            scannerHelper.BarcodeScannedHandler += BarcodeScanned;
        }

        #endregion
    }
}
