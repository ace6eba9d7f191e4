/*
 * Shows a list of campaigns fetched from the web API and opens the matching product, category,
 * search or manufacturer page when one is tapped. The list loads when the page appears, but only
 * if it is the page presented by the current Shell section, and loads again on pull-to-refresh.
 * The activity indicator is switched on and off around each load. A scanner helper, created in the
 * constructor, raises an event that opens a product detail page for the scanned code. The search
 * bar and voice-search buttons hand off to the search page and to a speech helper.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Views.Etailer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CampaignPage : ContentPage
    {
        /// <summary>
        /// Replaced by a new view model after every successful load and set as the BindingContext,
        /// so the list shows the latest fetch.
        /// </summary>
        CampaignViewModel ViewModel;
        ScannerHelper scannerHelper;
        public CampaignPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            // The method is async but contains no await, so it runs synchronously and the scanner
            // helper exists once the constructor returns.
            SetBarcodeScanner();
            Title = LocalizationHelper.GetString("Campaigns");
            // The null-conditional call skips screen tracking when no analytics service is
            // registered.
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, typeof(CampaignPage).Name);
        }
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if ((Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage == this)
            {
                // Yielding first lets OnAppearing finish before the fetch starts.
                await Task.Yield();
                GetCampaigns();
            }
        }

        async void GetCampaigns()
        {
            // Indicator updates are posted to the main thread before and after the fetch.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            
            await GetCampaignsAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        async Task GetCampaignsAsync()
        {
            TaskResponse response = await WebApiService.GetCampaigns();
            if (response.IsSucceed)
            {
                // The refresh spinner is stopped in both branches, so pull-to-refresh ends whether
                // the call succeeds or fails.
                ItemListViewRefreshView.IsRefreshing = false;

                CampaignResponseModel responseModel = (CampaignResponseModel)response.Data;
                // Only code 1 rebinds the list. Any other code shows the server's message and
                // leaves the previously bound campaigns in place.
                if (responseModel.ResponseInfo.Code == 1)
                {
                    // Sorts by ascending DisplayOrder, so campaigns with orders 3, 1 and 2 appear
                    // as 1, 2, 3.
                    List<CampaignModel> campaigns = responseModel.Campaigns.OrderBy(x => x.DisplayOrder).ToList();
                    ViewModel = new CampaignViewModel(campaigns);
                    BindingContext = ViewModel;
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), responseModel.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                }
            }
            else
            {
                ItemListViewRefreshView.IsRefreshing = false;
                // A failed call is silent unless the response asks for the error to be shown.
                if (response.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message.ToString(), LocalizationHelper.GetString("Ok"));
            }
        }

        private async void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                CampaignModel selectedItem = (CampaignModel)CampaignsViewList.SelectedItem;
                if (CampaignsViewList.SelectionMode == SelectionMode.Single && selectedItem != null)
                {
                    // Clearing the selection lets the same campaign be tapped again. The change
                    // raises this handler again with a null item, which the check above ignores.
                    CampaignsViewList.SelectedItem = null;
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent(EventName.CampaignDetails, new Dictionary<object, object> {
                        { ParameterName.ItemName, selectedItem.FormattedDisplayText }
                    });

                    // Alt holds a numeric id for product, category and manufacturer, and free text
                    // for search. An unknown entity name or an Alt that does not parse leads to no
                    // navigation.
                    if (!string.IsNullOrEmpty(selectedItem.EntityName))
                    {
                        if (selectedItem.EntityName.ToLower().Equals("product"))
                        {
                            if (int.TryParse(selectedItem.Alt, out int productId))
                                await Shell.Current.Navigation.PushAsync(new ProductDetailPage(productId));
                        }
                        else if (selectedItem.EntityName.ToLower().Equals("category"))
                        {
                            if (int.TryParse(selectedItem.Alt, out int categoryId))
                            {
                                // No page is opened if the category id does not resolve to a
                                // model.
                                CategoryModel categoryModel = await CategoryHelper.GetInstance.GetCategoryById(categoryId);
                                if (categoryModel != null)
                                    await Shell.Current.Navigation.PushAsync(new ProductListPage(categoryModel));
                            }
                        }
                        else if (selectedItem.EntityName.ToLower().Equals("search"))
                        {
                            if (!string.IsNullOrWhiteSpace(selectedItem.Alt))
                                await Shell.Current.Navigation.PushAsync(new ProductListPage(selectedItem.Alt));
                        }
                        else if (selectedItem.EntityName.ToLower().Equals("manufacturer"))
                        {
                            if (int.TryParse(selectedItem.Alt, out int manufacturerId))
                            {
                                List<int> manufacturerIds = new List<int> { manufacturerId };
                                // Opens the product list with empty search text, filtered to a
                                // single manufacturer.
                                await Shell.Current.Navigation.PushAsync(new ProductListPage("", manufacturerIds));
                            }
                        }
                    }
                }
            });
        }

        private async void SearchBarClicked(object sender, EventArgs e)
        {
            ShellNavigationState state = Shell.Current.CurrentState;
            // Builds a relative route by appending "/../SearchPage" to the current Shell location.
            await Shell.Current.GoToAsync(string.Format("{0}/../{1}", state.Location, nameof(SearchPage)));
        }

        private async void BarcodeScanClicked(object sender, EventArgs e)
        {
            startBarcodeScan();
        }

        private async void SpeakToSearchClicked(object sender, EventArgs e)
        {
            // A new helper is created for each tap, bound to this page and its navigation.
            SpeechToTextHelper helper = new SpeechToTextHelper(this, Navigation);
            helper.StartToListen();
        }

        private void BarcodeScanned(object sender, EventArgs e)
        {
            // The cast expects the helper to raise its event with ScannerEventArgs.
            ScannerHelper.ScannerEventArgs data = (ScannerHelper.ScannerEventArgs)e;
            Device.BeginInvokeOnMainThread(async () =>
            {
                // A null or empty recognized code is ignored.
                if (!string.IsNullOrEmpty(data.RecognizedCode))
                {
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(data.RecognizedCode));
                }
            });
        }

        private async void startBarcodeScan()
        {
            scannerHelper.StartBarcodeScan();
        }

        private async Task SetBarcodeScanner()
        {
            scannerHelper = new ScannerHelper(this, Navigation, false);
            // The subscription is made once and kept for the page's lifetime.
            scannerHelper.BarcodeScannedHandler += BarcodeScanned;
        }

        private void RefreshView_Refreshing(object sender, EventArgs e)
        {
            // Pull-to-refresh reuses the same load path as appearing.
            GetCampaigns();
        }
    }
}
