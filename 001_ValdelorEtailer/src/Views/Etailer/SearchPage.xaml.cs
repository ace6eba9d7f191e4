/*
 * Lets the user start a product search by typed text, by a past search picked from a locally
 * stored history, by barcode scan, or by speech, and opens a profile or login page. Each time the
 * history changes it is reloaded into a new BaseItemViewModel, which replaces the page's
 * BindingContext. A valid text or history search is saved to the history, the list is refreshed,
 * and ProductListPage is pushed. A scanned code goes straight to ProductDetailPage.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Valdelor.Etailer.Helpers.ScannerHelper;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPage : ContentPage
    {
        ScannerHelper scannerHelper;
        private string ScannedBarcode = string.Empty;
        BaseItemViewModel ViewModel;
        private bool FirstLoad = true;
        /// <summary>
        /// The scan handler is attached here, so scans started later from the button reach
        /// BarcodeScanned. The analytics call is skipped when no IFirebaseAnalyticsService is
        /// registered.
        /// </summary>
        public SearchPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);
            Title = string.Empty;
            //Barkod tarayıcı vb özellikler için
            scannerHelper = new ScannerHelper(this, Navigation, false);
            scannerHelper.BarcodeScannedHandler += BarcodeScanned;
            DependencyService.Get<Interfaces.IFirebaseAnalyticsService>()?.SetCurrentScreen(typeof(SearchPage).Name, typeof(SearchPage).Name);
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // If another page is presented in the current Shell section, the method returns
            // without reloading the history or focusing the search bar.
            if ((Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage != this)
                return;
            // Yielding lets the appearing pass finish before the history loads and the search bar
            // takes focus.
            await Task.Yield();
            FillLocalSearchHistory();
            searchBar.Focus();
        }
        /// <summary>
        /// The busy indicator runs only while the history loads. Because this method is async void,
        /// callers continue, and may navigate, before the list is refreshed.
        /// </summary>
        private async void FillLocalSearchHistory()
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await GetLocalSearchHistories();
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }
        private async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            SearchBar search = sender as SearchBar;
            // Null text counts as empty. With a minimum of 3, "  ab " trims to "ab" (length 2) and
            // shows the alert. "  Shoe " passes and is saved and searched as "shoe".
            if ((search.Text ?? string.Empty).TrimEnd().TrimStart().Length >= Constants.MinLengthOfSearchText)
            {
                await Utils.AddTextToLocalHistory(search.Text.TrimEnd().TrimStart().ToLower());
                FillLocalSearchHistory();
                await Shell.Current.Navigation.PushAsync(new ProductListPage(search.Text.TrimEnd().TrimStart().ToLower()));
            }
            else
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), string.Format(LocalizationHelper.GetString("MinLengthOfSearchTextWarning"), Constants.MinLengthOfSearchText), LocalizationHelper.GetString("Ok"));
            }
        }
        private async Task GetLocalSearchHistories()
        {
            TaskResponse response = await Utils.GetLocalSearchHistory();
            // On failure an empty list is bound, so the history shows no items.
            if (response.IsSucceed)
            {
                // The cast requires Data to be a List<BaseItemModel> when the call succeeds.
                List<BaseItemModel> items = (List<BaseItemModel>)response.Data;
                ViewModel = new BaseItemViewModel(items);
                BindingContext = ViewModel;
            }
            else
            {
                ViewModel = new BaseItemViewModel(new List<BaseItemModel>());
                BindingContext = ViewModel;
            }
        }

        private async void OnCollectionViewSelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            BaseItemModel selectedItem = (BaseItemModel)localHistoryListView.SelectedItem;
            // The null check matters because clearing SelectedItem in DelayedActionAsync raises
            // this event again.
            if (localHistoryListView.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                Device.BeginInvokeOnMainThread(async () => { await DelayedActionAsync(150, selectedItem); });
            }
        }

        /// <summary>
        /// The 150 ms delay lets the selection show before it is cleared. The item name is saved
        /// and searched exactly as stored, without trimming or lowercasing.
        /// </summary>
        public async Task DelayedActionAsync(int delay, BaseItemModel selectedItem)
        {
            await Task.Delay(delay);
            localHistoryListView.SelectedItem = null;
            await Utils.AddTextToLocalHistory(selectedItem.Name);
            FillLocalSearchHistory();
            await Shell.Current.Navigation.PushAsync(new ProductListPage(selectedItem.Name));
        }
        private async void BarcodeScan_Clicked(object sender, EventArgs e)
        {
            startBarcodeScan();
        }
        private async void ClearSearchHistory(object sender, EventArgs e)
        {
            await Utils.ClearLocalSearchHistory();
            FillLocalSearchHistory();
        }
        private void BarcodeScanned(object sender, EventArgs e)
        {
            // The cast requires the scanner to raise ScannerEventArgs. Empty codes are ignored,
            // and navigation runs on the main thread.
            ScannerEventArgs args = (ScannerEventArgs)e;
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!string.IsNullOrEmpty(args.RecognizedCode))
                {
                    ScannedBarcode = args.RecognizedCode;
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(args.RecognizedCode));
                }
            });
        }
        private void startBarcodeScan()
        {
            scannerHelper.StartBarcodeScan();
        }
        private async void ProfileButton_Clicked(object sender, EventArgs e)
        {
            // Registered users open their profile; everyone else is sent to LoginPage.
            if (UserHelper.GetInstance.IsRegister)
            {
                await Shell.Current.Navigation.PushAsync(new ProfilePage());
            }
            else
            {
                await Shell.Current.Navigation.PushAsync(new LoginPage(false));
            }
        }

        private async void SpeakToSearchClicked(System.Object sender, System.EventArgs e)
        {
            // Each tap creates a new helper bound to this page and its navigation.
            SpeechToTextHelper speechHelper = new SpeechToTextHelper(this, this.Navigation);
            speechHelper.StartToListen();
        }
    }
}
