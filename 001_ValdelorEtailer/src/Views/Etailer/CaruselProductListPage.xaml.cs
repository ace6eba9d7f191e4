/*
 * Shows the products of one carousel widget as a grid that can switch between one and two columns.
 * The constructor requests the first page from WebApiService.AllWidgetContent and puts it both on
 * screen and into ProductListBuffer. StartAutoLoad then fetches the later pages in the background,
 * but only into the buffer. Scrolling near the end moves buffered products onto the screen,
 * because the threshold handler calls LoadMoreFromBuffer. OnAppearing and OnDisappearing resume
 * and halt the background loading through AutoLoadStopped, and tapping a product opens its detail
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using NavigationPage = Xamarin.Forms.NavigationPage;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaruselProductListPage : ContentPage
    {
        /// <summary>
        /// The bound product list. Its items are always a prefix of ProductListBuffer, so the count
        /// of shown products is also the buffer index of the next product to show.
        /// </summary>
        ProductListViewModel ViewModel = new ProductListViewModel(new List<ProductModel>());
        FilterGroupModel filterGroup = new FilterGroupModel();
        WidgetContentByCarouselIdResponseModel widgetContentByCarouselIdResponseModel;
        /// <summary>
        /// Every product fetched so far, in page order, including pages not yet shown.
        /// </summary>
        List<ProductModel> ProductListBuffer = new List<ProductModel>();
        private Thickness safeInsets = 0;
        private double InitialProductListViewHeight;
        private double InitialActionsContainerViewHeight;
        int CurrentPageIndex = 0;
        private int CurrentPageItemsLayoutSpan = 2;
        bool BusyWithLoadFromBuffer;
        /// <summary>
        /// Kept up to date by the scroll handler and used to restore the scroll position after the
        /// column count changes.
        /// </summary>
        int FirstVisibleItemIndex = 0;
        /// <summary>
        /// Set while the page is hidden. The auto-load loop checks it between pages, and the
        /// loaders check it before adding products.
        /// </summary>
        bool AutoLoadStopped = false;
        /// <summary>
        /// Guards against two auto-load loops at once, since both the first fetch and OnAppearing
        /// start one.
        /// </summary>
        bool AutoLoadRunning;
        int CurrentCarouselId = 0;
        string WidgetZone = "";

        public CaruselProductListPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Yields before clearing the stop flag, so the clear happens after the base appearing
            // logic has run. Loading halted while hidden resumes from the buffered pages.
            await Task.Yield();
            AutoLoadStopped = false;
            // On the first appearance the first fetch may not have finished, so the response is
            // still null and nothing starts here.
            if (widgetContentByCarouselIdResponseModel != null && ProductListBuffer.Count < widgetContentByCarouselIdResponseModel.TotalCount)
                StartAutoLoad();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            AutoLoadStopped = true;
        }

        public CaruselProductListPage(string widgetTitle, string widgetZone, int carouselId) : this()
        {
            WidgetZone = widgetZone;
            CurrentCarouselId = carouselId;

            // Fire-and-forget, so the constructor returns before any data arrives.
            GetAllWidgetContentResults(CurrentPageIndex, CurrentCarouselId);
            Title = LocalizationHelper.GetString("ProductList");
            SearchTextLabel.Text = widgetTitle;
        }

        private async void ChangeLayoutClicked(object sender, EventArgs e)
        {
            // No items means there is no product to scroll back to after the layout changes.
            if (ViewModel.Products.Count == 0)
                return;

            string changeLayoutImageSource = string.Empty;

            if (CurrentPageItemsLayoutSpan == 1)
            {
                CurrentPageItemsLayoutSpan = 2;
                changeLayoutImageSource = "Span1.png";
            }
            else
            {
                CurrentPageItemsLayoutSpan = 1;
                changeLayoutImageSource = "Span2.png";
            }

            ChangeLayoutButton.Source = changeLayoutImageSource;

            // Detached so that scroll events raised while the grid is rebuilt cannot overwrite
            // FirstVisibleItemIndex. DelayedScrollAsync attaches it again.
            ProductListView.Scrolled -= OnCollectionViewScrolled;

            ProductListView.ItemsLayout = new GridItemsLayout(CurrentPageItemsLayoutSpan, ItemsLayoutOrientation.Vertical);

            // With a single product the only valid index is 0.
            if (ViewModel.Products.Count == 1)
                FirstVisibleItemIndex = 0;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await DelayedScrollAsync(100, FirstVisibleItemIndex, false);
            });
        }

        /// <summary>
        /// Waits, scrolls so the product at the given index is at the top, and then subscribes the
        /// scroll handler. The index must be valid in ViewModel.Products.
        /// </summary>
        public async Task DelayedScrollAsync(int delay, int lastKnownScrollPosition, bool scrollWithAnimation)
        {
            await Task.Delay(delay);

            ProductListView.ScrollTo(ViewModel.Products[lastKnownScrollPosition], null, ScrollToPosition.Start, scrollWithAnimation);

            ProductListView.Scrolled += OnCollectionViewScrolled;
        }

        /// <summary>
        /// Beyond tracking the first visible item, it captures the list height and the iOS
        /// safe-area insets on the first scroll where they are still zero.
        /// </summary>
        private void OnCollectionViewScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            FirstVisibleItemIndex = e.FirstVisibleItemIndex;

            if (InitialProductListViewHeight == 0)
                InitialProductListViewHeight = ProductListView.Bounds.Height;

            if (safeInsets == 0)
                safeInsets = On<iOS>().SafeAreaInsets();

        }

        /// <summary>
        /// The short delay runs the rest after the constructor has returned. The indicator and the
        /// empty view are changed on the main thread around the request.
        /// </summary>
        async void GetAllWidgetContentResults(int startPageIndex, int carouselId)
        {
            await Task.Delay(50);
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
                ProductListView.EmptyView = base.Resources["SearchingEmptyView"];
            });
            await GetAllWidgetContentResultsAsync(startPageIndex, carouselId);
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }
        /// <summary>
        /// Loads a first page. Products go into both the shown list and the buffer so that the two
        /// stay aligned index for index.
        /// </summary>
        async Task GetAllWidgetContentResultsAsync(int pageIndex, int carouselId)
        {
            TaskResponse response = await WebApiService.AllWidgetContent(pageIndex, carouselId, WidgetZone);
            if (response.IsSucceed)
            {
                widgetContentByCarouselIdResponseModel = (WidgetContentByCarouselIdResponseModel)response.Data;
                foreach (ProductModel product in widgetContentByCarouselIdResponseModel.Products)
                {
                    ViewModel.Products.Add(product);
                    ProductListBuffer.Add(product);
                }

                // The bound list is assigned only when the first page is loaded. Later pages add
                // to the same collection.
                if (CurrentPageIndex == 0)
                    ProductListView.ItemsSource = ViewModel.Products;

                TotalResultLabel.Text = widgetContentByCarouselIdResponseModel.TotalCount.ToString() + " " + LocalizationHelper.GetString("Product");

                // A total of zero shows the no-result view. Otherwise the searching view stays
                // until items appear.
                if (widgetContentByCarouselIdResponseModel.TotalCount == 0)
                    ProductListView.EmptyView = Resources["NoResultEmptyView"];
                else
                    ProductListView.EmptyView = Resources["SearchingEmptyView"];

                // Starts prefetching the remaining pages once the first page's total is known.
                StartAutoLoad();

            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        /// <summary>
        /// Fetches pages one after another until the computed offset reaches TotalCount or the page
        /// is hidden. It checks the stop flag before each request.
        /// </summary>
        async void StartAutoLoad()
        {
            if (widgetContentByCarouselIdResponseModel != null && !AutoLoadRunning)
            {
                AutoLoadStopped = false;
                AutoLoadRunning = true;
                // The start page is derived from the buffer size, so a resumed loop continues
                // after the pages already buffered. For example, with a page size of 20 and 60
                // buffered products, it gives 60 / 20 - 1 = 2, and page 3 is requested next.
                int AutoloadCurrentPage = Math.Max(CurrentPageIndex, ProductListBuffer.Count / Constants.SearchPageSize - 1);
                int CurrentTotalCount = AutoloadCurrentPage * Constants.SearchPageSize;
                while (CurrentTotalCount < widgetContentByCarouselIdResponseModel.TotalCount)
                {

                    if (AutoLoadStopped)
                        break;

                    AutoloadCurrentPage = AutoloadCurrentPage + 1;
                    await LoadMoreSearchResultsAsync(AutoloadCurrentPage, CurrentCarouselId);
                    CurrentTotalCount = AutoloadCurrentPage * Constants.SearchPageSize;
                }
                AutoLoadRunning = false;
            }
        }

        /// <summary>
        /// Fetches one page into the buffer only. It replaces the stored response, so TotalCount is
        /// read from the most recent page.
        /// </summary>
        async Task LoadMoreSearchResultsAsync(int pageIndex, int carouselId)
        {
            TaskResponse response = await WebApiService.AllWidgetContent(pageIndex, carouselId, WidgetZone);
            if (response.IsSucceed)
            {
                widgetContentByCarouselIdResponseModel = (WidgetContentByCarouselIdResponseModel)response.Data;

                // A page that arrives after the page was hidden is not buffered. On resume, the
                // start page is computed from the buffer size, so that page is requested again.
                if (!AutoLoadStopped)
                    foreach (ProductModel product in widgetContentByCarouselIdResponseModel.Products)
                    {
                        ProductListBuffer.Add(product);
                    }

            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        /// <summary>
        /// Moves buffered products to the screen while fewer than TotalCount are shown. Once all
        /// are shown, it removes the loading footer instead.
        /// </summary>
        void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            if (!BusyWithLoadFromBuffer)
            {
                if (widgetContentByCarouselIdResponseModel != null)
                {
                    if (ViewModel.Products.Count < widgetContentByCarouselIdResponseModel.TotalCount)
                    {
                        // While hidden, nothing is moved, even if the buffer has items.
                        if (!AutoLoadStopped)
                            LoadMoreFromBuffer();
                    }
                    else
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ProductListView.Footer = null;
                        });
                    }
                }

            }
        }

        [Obsolete]
        async Task LoadMoreFromBuffer()
        {
            // Set before the delay so that repeated threshold events during the wait do not start
            // another batch. It is cleared at the end of the main-thread block.
            BusyWithLoadFromBuffer = true;
            ProductListView.Footer = Resources["CollectionFooterIndicatorView"];
            await Task.Delay(500);

            // The batch runs on the main thread, so adds to the bound collection and the reset
            // of BusyWithLoadFromBuffer happen on the same thread as the buffer writes.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Starts at the current count, so each batch begins after the last product
                // already shown. Example: with 20 shown, GetRange begins at buffer index 20.
                int CurrentTotalCount = ViewModel.Products.Count;
                int countPageSize = Constants.SearchPageSize;
                // On iOS a batch is at most one page, capped at what remains in the buffer. On
                // Android every remaining buffered product is added at once. For example, with 100
                // buffered and 40 shown and a page size of 20, iOS adds 20 and Android adds 60.
                Device.OnPlatform(
                  iOS: () =>
                  {
                      if ((ProductListBuffer.Count - ViewModel.Products.Count) < Constants.SearchPageSize)
                          countPageSize = ProductListBuffer.Count - ViewModel.Products.Count;
                  },

                  Android: () => countPageSize = ProductListBuffer.Count - ViewModel.Products.Count
                  );

                // When the buffer holds exactly the shown count, the range is empty and nothing is
                // added.
                if (CurrentTotalCount <= ProductListBuffer.Count && ProductListBuffer.Count != 0)
                    foreach (ProductModel product in ProductListBuffer.GetRange(CurrentTotalCount, countPageSize))
                    {
                        ViewModel.Products.Add(product);
                    }
                Device.BeginInvokeOnMainThread(() =>
                {
                    ProductListView.Footer = null;
                });
                BusyWithLoadFromBuffer = false;
            });
        }

        /// <summary>
        /// Only a non-null single selection opens the detail page.
        /// </summary>
        public async void OnCollectionViewSelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            ProductModel CurrentSelection = e.CurrentSelection.FirstOrDefault() as ProductModel;

            if (ProductListView.SelectionMode == SelectionMode.Single && CurrentSelection != null)
            {
                // Clearing the selection lets the same product be tapped again. The change event
                // it raises has an empty selection, so that event does nothing here.
                ProductListView.SelectedItem = null;
                // Subscribes before navigating so that an update sent by the detail page is
                // received.
                HandleProductDetailChanges();
                await Shell.Current.Navigation.PushAsync(new ProductDetailPage(CurrentSelection.Id));
            }
        }

        /// <summary>
        /// Listens for one product update from the detail page. The handler unsubscribes on its
        /// first message, so each navigation takes at most one update.
        /// </summary>
        void HandleProductDetailChanges()
        {
            MessagingCenter.Subscribe<ProductDetailPage, ProductModel>(this, "ProductModelUpdated", (MessagingCenterSender, arg) =>
            {
                MessagingCenter.Unsubscribe<ProductDetailPage, ProductModel>(this, "ProductModelUpdated");

                if (arg != null)
                {
                    // A negative index means the product is not in the list, so there is nothing
                    // to scroll to.
                    int index = ViewModel.OverrideProduct(arg);
                    if (index < 0) return;
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedScrollAsync(100, index, false);
                    });
                }
            });
        }

        async private void AddBasketButton_Clicked(object sender, EventArgs e)
        {
            if (sender is Button button && button.BindingContext != null)
            {
                ProductModel product = (ProductModel)button.BindingContext;
                if (product != null)
                {
                    // Registered users can always add to the cart. Guests can add only when the
                    // stored guest add-to-cart preference is on. Everyone else is sent to the
                    // login page.
                    if (UserHelper.GetInstance.IsRegister || (!UserHelper.GetInstance.IsRegister && Utils.GetBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED)))
                    {
                        AddToCart(product);
                    }
                    else
                    {
                        await Shell.Current.Navigation.PushAsync(new LoginPage(false));
                    }
                }
            }
        }

        private async void AddToCart(ProductModel product)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await AddToCartAsync(product);
        }

        async Task AddToCartAsync(ProductModel product)
        {
            ShoppingCartResponseModel cartResponse = await ShoppingCartHelper.GetInstance.GetShoppingCart(null, false, false);
            // Stays None unless the current cart reports a choice. The product is then added with
            // a quantity of 1 under that option.
            int selectedAlternativeProductOption = (int)AlternativeProductOptions.None;

            if (cartResponse != null && cartResponse.Cart != null)
                selectedAlternativeProductOption = cartResponse.Cart.AlternativeProductOptions.OBAlternativeProductOption;

            TaskResponse response = await WebApiService.UpdateProductInCart(product.Name, product.Id, 1, selectedAlternativeProductOption, true, null);

            // The indicator is stopped before the result is checked, so it stops on both success
            // and failure.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            if (response.IsSucceed)
            {
                AddToCartResponseModel res = (AddToCartResponseModel)response.Data;
                // Updates the shared cart totals from the response before the confirmation toast
                // is shown.
                ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, res.TotalAmount, res.TotalProductCount);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductAddedToCart"), ToastNotificationType.Success, 2);
            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }
    }
}
