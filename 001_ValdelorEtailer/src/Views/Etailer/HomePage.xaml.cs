/*
 * Builds the storefront home screen: product widgets, recently viewed products, a notification
 * bell, profile, delivery-zone and contact buttons, and search by text, barcode or voice. The
 * constructor wires the barcode scanner first, then starts several async loads without awaiting
 * them, so the page appears before the data arrives. Loading the shopping cart comes first and is
 * awaited inside SetShoppingCartSummary; only after it finishes are the widgets and the recently
 * viewed list requested. Methods that may finish off the UI thread post indicator changes and
 * navigation through Device.BeginInvokeOnMainThread, and every page change goes through
 * Shell.Current.
 */
using Newtonsoft.Json;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Valdelor.NotificationSDK.Models.Response;
using Valdelor.NotificationSDK.Service;
using Valdelor.NotificationSDK.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        bool FirstLoad = true;

        /// <summary>
        /// Created in SetBarcodeScanner, which the constructor runs before anything else, so it is
        /// set before any scan button can call startBarcodeScan.
        /// </summary>
        private Helpers.ScannerHelper scannerHelper;
        bool CategoriesLoaded = false;
        int SlidePosition = 0;
        /// <summary>
        /// Starts with an empty list so the field is never null before the first recently viewed
        /// load replaces it.
        /// </summary>
        private ProductListViewModel RecentlyViewedProductViewModel = new ProductListViewModel(new List<ProductModel>());
        public HomePage()
        {
            InitializeComponent();
            Title = string.Empty;
            NavigationPage.SetBackButtonTitle(this, "");
            // The async Task methods below are called without await, so the constructor returns
            // while they are still running.
            SetBarcodeScanner();
            CheckAnyNotificationReceivedOnBackground();
            SetShoppingCartSummary();
            SetWhatsappVisibilty();
            SetE_ArchiveVisibility();
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(typeof(HomePage).Name, typeof(HomePage).Name);
        }

        /// <summary>
        /// Shows the e-archive button only when ConstantHelper.E_ArchiveUrl has non-whitespace
        /// text; e_archive_button_Clicked checks the same condition again before opening the link.
        /// </summary>
        private void SetE_ArchiveVisibility()
        {
            btnE_archive.IsVisible = !string.IsNullOrWhiteSpace(ConstantHelper.E_ArchiveUrl);
        }

        private void SetWhatsappVisibilty()
        {
            // Shown only for the Dornetec customer, and only when the WhatsApp package is
            // installed on the device.
            btnWatsApp.IsVisible = App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Dornetec && Helpers.Utils.checkAppIsInstalled(ConstantHelper.WhatsappPackageName);
        }

        /// <summary>
        /// The whole body is posted to the main thread, so the task returns at once and the modal
        /// opens later. When Shell.Current is not yet set, nothing happens. A non-empty string
        /// stored under keyNotificationReceivedOnBackground is passed to NotificationDetailPage and
        /// shown modally.
        /// </summary>
        private async Task CheckAnyNotificationReceivedOnBackground()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (Shell.Current == null)
                {
                    return;
                }

                var model = Utils.GetStringPreferences(Constants.keyNotificationReceivedOnBackground);
                if (!string.IsNullOrEmpty(model))
                {
                    var detailPageModal = new NotificationDetailPage(model, true);
                    await Shell.Current.Navigation.PushModalAsync(detailPageModal);
                }
            });
        }

        /// <summary>
        /// Shows exactly one of the two profile buttons. A registered user whose full name gives
        /// non-empty initials gets the registered button labelled with those initials. Everyone
        /// else, including a registered user with empty initials, gets the unregistered button, and
        /// the registered button's text is cleared.
        /// </summary>
        private void SetProfilButton()
        {
            bool IsProfileDefined = false;
            if (UserHelper.GetInstance.IsRegister)
            {
                string FirstChar = UserHelper.GetInstance.GetFirstCharactersOfFullName();
                if (!string.IsNullOrEmpty(FirstChar))
                {
                    btnUnregistredUserProfile.IsVisible = false;
                    btnRegistredUserProfile.Text = FirstChar;
                    btnRegistredUserProfile.IsVisible = true;
                    IsProfileDefined = true;
                }
            }
            if (!IsProfileDefined)

            {
                btnRegistredUserProfile.IsVisible = false;
                btnRegistredUserProfile.Text = string.Empty;
                btnUnregistredUserProfile.IsVisible = true;
            }
        }
        /// <summary>
        /// The cart request is awaited so the widgets and the recently viewed list load only after
        /// the cart is known; those two calls are then started without await.
        /// </summary>
        private async Task SetShoppingCartSummary()
        {
            await Helpers.ShoppingCartHelper.GetInstance.GetShoppingCart(this);
            GetHomePageContents();
            GetRecentlyViewedAsync(true);

        }
        private async Task GetHomePageContents()
        {
            // The helper receives the header indicator and the four widget containers, which it
            // fills for this page.
            Helpers.HomePageWidgetHelper.GetInstance.GetAllWidgets(this, HeaderIndicator, HeaderWidgetContainer, TopWidgetContainer, MiddleWidgetContainer, BottomWidgetContainer);

            // The notification area depends only on the push notification setting, not on whether
            // the widgets loaded.
            NotificationContainer.IsVisible = ConstantHelper.IsPushNotificationEnabled;
        }
        private async Task SetBarcodeScanner()
        {
            scannerHelper = new ScannerHelper(this, Navigation);
            scannerHelper.BarcodeScannedHandler += BarcodeScanned;
        }
        /// <summary>
        /// The IsVisible argument is applied only when there are products. An empty list always
        /// hides the container, whatever the argument. Every path that starts the spinner also
        /// stops it.
        /// </summary>
        private async Task GetRecentlyViewedAsync(bool IsVisible = true)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                RecentlyViewedProductIndicator.IsRunning = true;
            });

            List<ProductModel> products = new List<ProductModel>();

            products = RecentlyViewedHelper.GetInstance.GetAllRecentlyViewedProducts();

            if (products.Count == 0)
            {
                RecentlyViewedProductListViewContainer.IsVisible = false;
                Device.BeginInvokeOnMainThread(() =>
                {
                    RecentlyViewedProductIndicator.IsRunning = false;
                });

                return;
            }

            RecentlyViewedProductListViewContainer.IsVisible = IsVisible;
            // A new view model replaces the old one, and ItemsSource is set again so the list view
            // shows the new product collection.
            RecentlyViewedProductViewModel = new ProductListViewModel(products);
            RecentlyViewedProductListView.ItemsSource = RecentlyViewedProductViewModel.Products;

            Device.BeginInvokeOnMainThread(() =>
            {
                RecentlyViewedProductIndicator.IsRunning = false;
            });
        }
        /// <summary>
        /// Returns the cast response data on success and null on any failure. An alert appears only
        /// when the response sets ShowError, so a silent failure and an error the user has already
        /// seen both give null to the caller.
        /// </summary>
        private async Task<SearchProductResponseModel> GetSearchResultsAsync(string text, int pageNumber, int categoryId, bool? IsPromotions, bool? isFavorite, bool? isPurchased, bool? isFeatured)
        {

            // Results are sorted by name, A to Z. The zero arguments and empty id lists are
            // passed on unchanged as the remaining search filters.
            var response = await WebApiService.SearchProductByText(text, pageNumber, IsPromotions, 0, 0, (int)SortType.SortAZ, categoryId, new List<int>(), new List<int>(), isFavorite, isPurchased, isFeatured);
            if (response.IsSucceed)
            {
                return (SearchProductResponseModel)response.Data;
            }
            else if (response.ShowError)
            {
                await this.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                return null;
            }
            else
            {
                return null;
            }
        }

        #region events
        private async void SearchBarClicked(object sender, EventArgs e)
        {
            ShellNavigationState state = Shell.Current.CurrentState;
            // The relative route goes one level up from the current Shell location and then to
            // SearchPage, so the search page opens next to the home route rather than on top of
            // it.
            await Shell.Current.GoToAsync($"{state.Location}/../{nameof(SearchPage)}");
        }
        private async void BarcodeScanClicked(object sender, EventArgs e)
        {
            startBarcodeScan();
        }
        private async void SpeakToSearchClicked(object sender, EventArgs e)
        {
            // A new helper is made on every tap, so each voice search is independent of earlier
            // ones.
            Helpers.SpeechToTextHelper speechToText = new Helpers.SpeechToTextHelper(this, Navigation);
            speechToText.StartToListen();
        }
        private void BarcodeScanned(object sender, EventArgs e)
        {
            // The direct cast assumes the scanner always raises ScannerEventArgs; any other
            // EventArgs type throws InvalidCastException here.
            ScannerHelper.ScannerEventArgs scannerEventArgs = (ScannerHelper.ScannerEventArgs)e;

            // The scan callback may arrive off the UI thread, so navigation is posted to the main
            // thread; an empty recognized code opens nothing.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (!string.IsNullOrEmpty(scannerEventArgs.RecognizedCode))
                {
                    await Shell.Current.Navigation.PushAsync(new ProductDetailPage(scannerEventArgs.RecognizedCode));
                }
            });
        }
        private async void startBarcodeScan()
        {
            scannerHelper.StartBarcodeScan();
        }
        private async void ProfileButton_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new ProfilePage());
        }
        private async void Notification_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new NotificationListViewPage(TranslateExtension.CI));
        }
        private async void Watsapp_Clicked(object sender, EventArgs e)
        {
            await DependencyService.Get<IAppHandler>().LaunchApp($"whatsapp://send?phone=+9{ConstantHelper.WhatsappPhone}");
        }

        private async void RecentlyViewedProductsClearAll_Clicked(object sender, EventArgs e)
        {
            // Reloading right after clearing finds no products, so the recently viewed container
            // hides and its spinner stops.
            Helpers.RecentlyViewedHelper.GetInstance.ClearTheRecentlyViewed();
            await GetRecentlyViewedAsync(true);
        }
        public async void OnCollectionViewSelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            var selectedProduct = e.CurrentSelection.FirstOrDefault() as ProductModel;
            var collectionView = (CollectionView)sender;
            if (selectedProduct != null)
            {
                // Clearing the selection lets the same product be tapped again. It also raises
                // SelectionChanged a second time with an empty selection, which selectedProduct ==
                // null ignores.
                collectionView.SelectedItem = null;
                await Shell.Current.Navigation.PushAsync(new ProductDetailPage(selectedProduct.Id));
            }

        }

        #endregion

        #region DeliveryArea

        private void SetDeliveryZone()
        {
            var CityName = Helpers.Utils.GetStringPreferences(Constants.keyUserStateName);
            var DistrictName = Helpers.Utils.GetStringPreferences(Constants.keyUserDistrictName);
            var CountyName = Helpers.Utils.GetStringPreferences(Constants.keyUserCountyName);
            var DeliveryZoneName = Helpers.Utils.GetStringPreferences(Constants.keyDeliveryZoneName);

            // This "zone, county, city" text stays only for a customer value not listed in the
            // switch below.
            lblDeliveryZone.Text = DeliveryZoneName + ", " + CountyName + ", " + CityName;


            // Each listed customer gets the same text: county, then district. For example, county
            // "Center" and district "North" give "Center, North".
            switch (App.AppCustomer)
            {
                case ValdelorMobileEtailerCustomerEnum.Default:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
                case ValdelorMobileEtailerCustomerEnum.TeldeVio:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
                case ValdelorMobileEtailerCustomerEnum.Lornetia:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
                case ValdelorMobileEtailerCustomerEnum.Zalmera:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
                case ValdelorMobileEtailerCustomerEnum.Ralderel:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
                case ValdelorMobileEtailerCustomerEnum.FenreVio:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
                case ValdelorMobileEtailerCustomerEnum.Dornetec:
                    lblDeliveryZone.Text = CountyName + ", " + DistrictName;
                    break;
            }
        }
        /// <summary>
        /// The header spinner runs only while the delivery times request is pending; both changes
        /// go through the main thread.
        /// </summary>
        private async void SetNearestDeliveryTime()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                HeaderIndicator.IsRunning = true;
            });
            await GetDeliveryTimesAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                HeaderIndicator.IsRunning = false;
            });
        }
        /// <summary>
        /// Finds the first available delivery hour, walking the days in the order the server
        /// returned them and the hours within each day. The label shows the weekday name in the
        /// user's stored culture, or in the default language when none is stored, followed by the
        /// hour's TimePeriod. For example, a Monday date with period "10:00-12:00" under an English
        /// culture gives "Monday 10:00-12:00".
        /// </summary>
        private async Task GetDeliveryTimesAsync()
        {
            string AvaliableDelivery = "";
            var response = await WebApiService.GetDeliveryTimes();
            if (response.IsSucceed)
            {
                DeliveryTimesResponseModel model = (DeliveryTimesResponseModel)response.Data;
                var deliveryTimeArray = model.Times.OrderBy(e => e.Date).ToList();
                foreach (TimeModel item in model.Times)
                {
                    foreach (HourModel itemHour in item.Hours)
                    {
                        if (itemHour.Available)
                        {
                            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(ConstantHelper.DefaultLanguage);
                            if (!string.IsNullOrEmpty(Helpers.Utils.GetStringPreferences(Constants.keyLanguageCulture)))
                            {
                                culture = new System.Globalization.CultureInfo(Helpers.Utils.GetStringPreferences(Constants.keyLanguageCulture));
                            }
                            else
                            {
                                culture = new System.Globalization.CultureInfo(ConstantHelper.DefaultLanguage);
                            }
                            // DateTime.Parse uses the same culture's date format, so the server's
                            // date string must match that culture or a FormatException is thrown.
                            AvaliableDelivery = ((DateTime.Parse(item.Date, culture.DateTimeFormat)).ToString("dddd", culture)) + " " + itemHour.TimePeriod;
                            // Leaves the hour loop only; the non-empty check below then ends the
                            // day loop, so only the first available slot is kept.
                            break;
                        }
                    }

                    if (!string.IsNullOrEmpty(AvaliableDelivery))
                    {
                        break;
                    }

                }
                // When no hour is available, the label is set to an empty string.
                lblNearestDelivery.Text = AvaliableDelivery;
            }
            else if (response.ShowError)
            {
                await this.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }
        private async void ChangeDeliveryZone_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new PreDeliveryZonePage());
        }
        private async void ShowDeliveryOptions_Clicked(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new DeliveryTimeSummaryPage(true));
        }
        #endregion

        /// <summary>
        /// A positive badge count is shown on the label and set as the device badge. A zero count
        /// or a failed request hides the notification frame, and a zero count also clears the
        /// device badge. Nothing in this method makes the frame visible again.
        /// </summary>
        private async Task GetUnReadNotificationAsync()
        {
            var response = await NotificationWebApiService.GetUnreadNotificationCount(true);
            if (response.IsSucceed)
            {
                var model = (NotificationResponseModel)response.Data;
                if (model.Data.BadgeNumber > 0)
                {
                    lblNotificationCount.Text = model.Data.BadgeNumber.ToString();
                    DependencyService.Get<INotificationManager>().SetBadge(model.Data.BadgeNumber, null);
                }
                else
                {
                    NotificationFrame.IsVisible = false;
                    DependencyService.Get<INotificationManager>().ClearBadge();
                }
            }
            else
            {
                NotificationFrame.IsVisible = false;
            }
        }

        private async void e_archive_button_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ConstantHelper.E_ArchiveUrl))
            {
                // The link opens in the external browser, outside the app.
                await Helpers.Utils.OpenBrowser(ConstantHelper.E_ArchiveUrl, BrowserLaunchMode.External);
            }
        }
    }
}
