/*
 * Shows a paged product list for one of several entry points: search text, a manufacturer filter,
 * promotions only, a single category, or a parent category with subcategories. Each entry
 * constructor sets the query state and calls GetSearchResults, which fetches page 1 through
 * WebApiService, fills both the visible ViewModel.Products and ProductListBuffer, and then calls
 * StartAutoLoad. StartAutoLoad fetches the remaining pages one by one into the buffer only, and
 * nearing the end of the list moves a chunk from the buffer into the visible collection. Filter
 * and sort changes clear both lists, stop the loop and restart at page 1, while AutoLoadGeneration
 * and AutoLoadStopped keep pages of an older query out of the buffer. Scrolling also slides the
 * header containers out of view and back.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductListPage : ContentPage
    {
        /// <summary>
        /// Sent with every page request; it stays empty for the manufacturer, promotion and
        /// category lists.
        /// </summary>
        private string searchText = string.Empty;
        /// <summary>
        /// Kept so SetFilterBadgeVisibility can restore the heading once every filter is cleared.
        /// </summary>
        private string currentManufacturerName = string.Empty;
        /// <summary>
        /// Latest page response. Its TotalRecord bounds both background paging and buffer paging,
        /// and while it is null the filter button, auto-load and threshold handler do nothing.
        /// </summary>
        private SearchProductResponseModel searchResponseModel;
        /// <summary>
        /// Products holds the shown items, which are always taken in order from the front of
        /// ProductListBuffer.
        /// </summary>
        private ProductListViewModel ViewModel = new ProductListViewModel(new List<ProductModel>());
        /// <summary>
        /// Measured on the first scroll event, while it is still 0, and used as the slide distance
        /// and extra list height.
        /// </summary>
        private double InitialProductListViewHeight = 0;
        private double InitialActionsContainerViewHeight = 0;
        private SortType CurrentSortType;
        private FilterGroupModel filterGroup = new FilterGroupModel();
        /// <summary>
        /// Sent with each request and can be changed by the filter page, unlike IsPromotionList,
        /// which stays fixed once the promotions constructor sets it.
        /// </summary>
        private bool ShowJustPromotions = false;
        private bool IsPromotionList = false;
        /// <summary>
        /// Every fetched product in page order, including pages not yet shown.
        /// </summary>
        private List<ProductModel> ProductListBuffer = new List<ProductModel>();
        private bool BusyWithLoadFromBuffer = false;
        /// <summary>
        /// Set by OnDisappearing, FilterList and ReSortList to end the background loop at its next
        /// check.
        /// </summary>
        private bool AutoLoadStopped;
        /// <summary>
        /// Raised by each StartAutoLoad call so that an older loop, and any page it still has in
        /// flight, sees a mismatch and stops.
        /// </summary>
        private int AutoLoadGeneration = 0;
        private CategoryViewModel SubCategoriesViewModel;
        private CategoryModel ParentCategoryModel;
        private BaseItemViewModel DescriptionImagesViewModel = new BaseItemViewModel(new List<BaseItemModel>());
        /// <summary>
        /// 0 means no category. The subcategory constructor passes -1 for its first request but
        /// leaves this field at 0, and later requests use the field.
        /// </summary>
        private int CurrentCategoryId = 0;
        private int manufacturerId = 0;
        /// <summary>
        /// Read once on the first scroll. Its Top is added to the slide distance so headers move
        /// fully past the top safe area.
        /// </summary>
        private Thickness safeInsets = 0;
        /// <summary>
        /// Page 1 is the only page on which ItemsSource is bound.
        /// </summary>
        private int CurrentPage = 1;
        private int CurrentPageItemsLayoutSpan = 2;
        /// <summary>
        /// Only the first successful response fills the filter options, so later filtered results
        /// don't narrow what the filter page offers.
        /// </summary>
        private bool FirstLoad = true;
        /// <summary>
        /// Updated by each scroll event and used to restore the position after a layout change.
        /// </summary>
        private int FirstVisibleItemIndex = 0;

        /// <summary>
        /// Every entry constructor chains here with : this(), so the named XAML elements exist
        /// before they are used.
        /// </summary>
        public ProductListPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(nameof(ProductListPage), nameof(ProductListPage));
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The rest of the method runs after OnAppearing has returned to its caller.
            await Task.Yield();
            // Clears the stop that OnDisappearing set, for example after coming back from a detail
            // or filter page, so paging can resume.
            AutoLoadStopped = false;
            // An empty buffer means page 1 of a new search is still loading; it starts the loop.
            if (ProductListBuffer.Count > 0)
                StartAutoLoad();
            ResetLayout();
            SetDescriptionInfos();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The loop breaks at its next check. A request already in flight still completes, but
            // LoadMoreSearchResultsAsync drops its page.
            AutoLoadStopped = true;
        }

        /// <summary>
        /// Each constructor calls this before its first request, so page 1 is always fetched with
        /// SortType.Position.
        /// </summary>
        private void SetDefaultSortType()
        {
            CurrentSortType = SortType.Position;
            SortListButton.Text = SortHelper.GetItemName(CurrentSortType);
        }

        /// <summary>
        /// This constructor used for search by manufacturer filter
        /// </summary>
        /// <param name="manufacturerName"></param>
        /// <param name="manufacturerIds"></param>
        public ProductListPage(string manufacturerName, List<int> manufacturerIds) : this()
        {
            this.currentManufacturerName = manufacturerName;

            filterGroup.SelectedManufacturerIds = manufacturerIds;
            filterGroup.PreSelectedManufacturerIds = manufacturerIds;
            SetDefaultSortType();
            // GetSearchResults is async void and not awaited, and it first waits 50 ms, so the
            // label setup below runs before the request.
            GetSearchResults(this.searchText, CurrentPage, CurrentCategoryId);
            Title = LocalizationHelper.GetString("ProductList");

            if (!string.IsNullOrEmpty(manufacturerName))
            {
                if (manufacturerName.Length >= 1)
                {
                    // Capitalizes only the first letter, e.g. "shoes" becomes "Shoes". The rest of
                    // the name stays as given.
                    SearchTextLabel.Text = manufacturerName.Substring(0, 1).ToUpperInvariant() + manufacturerName.Substring(1);
                    CategoryDescriptionContainer.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// This constructor used for search by search text
        /// </summary>
        /// <param name="searchText"></param>
		public ProductListPage(string searchText) : this()
        {
            this.searchText = searchText;
            SetDefaultSortType();
            GetSearchResults(this.searchText, CurrentPage, CurrentCategoryId);
            Title = LocalizationHelper.GetString("ProductList");

            if (!string.IsNullOrEmpty(this.searchText))
            {
                if (this.searchText.Length >= 1)
                {
                    SearchTextLabel.Text = this.searchText.Substring(0, 1).ToUpperInvariant() + this.searchText.Substring(1);
                    CategoryDescriptionContainer.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// This constructor used for search promotion products
        /// </summary>
        /// <param name="justPromotions"></param>
        public ProductListPage(bool justPromotions) : this()
        {
            this.ShowJustPromotions = justPromotions;
            // The filter callback copies ShowJustPromotions only when this is false, so the filter
            // page can't turn off a promotions-only list.
            IsPromotionList = justPromotions;
            SetDefaultSortType();
            GetSearchResults(this.searchText, CurrentPage, CurrentCategoryId);
            Title = LocalizationHelper.GetString("ProductList");

            SearchTextLabel.Text = LocalizationHelper.GetString("Promotions");
            CategoryDescriptionContainer.IsVisible = false;
        }

        /// <summary>
        /// This constructor used for categories wich has not any subcategories
        /// </summary>
        /// <param name="categoryModel"></param>
        public ProductListPage(CategoryModel categoryModel) : this()
        {
            SubCategoriesContainer.IsVisible = false;
            ParentCategoryModel = categoryModel;
            // Every request from this page, including background pages, uses this category id.
            CurrentCategoryId = ParentCategoryModel.Id;
            SetDefaultSortType();
            GetSearchResults(this.searchText, CurrentPage, CurrentCategoryId);
            Title = LocalizationHelper.GetString("ProductList");
            SearchTextLabel.Text = ParentCategoryModel.Name.Substring(0, 1).ToUpperInvariant() + ParentCategoryModel.Name.Substring(1);
            SetDescriptionInfos();
        }

        /// <summary>
        /// This constructor used for categories wich has one or more subcategories
        /// </summary>
        /// <param name="categoryIds"></param>
        public ProductListPage(List<int> categoryIds, List<CategoryModel> subCategories, string Title, CategoryModel categoryModel) : this()
        {
            SubCategoriesContainer.IsVisible = true;
            filterGroup.SelectedCategoryIds = categoryIds;
            filterGroup.PreSelectedCategoryIds = categoryIds;
            SetDefaultSortType();
            // Narrowing comes from filterGroup.SelectedCategoryIds, with -1 passed as the category
            // id for this first request.
            GetSearchResults(this.searchText, CurrentPage, -1);
            SubCategoriesViewModel = new CategoryViewModel(subCategories);
            SubCategoriesViewModel.ClearSelection();
            SubCategoryCollectionView.BindingContext = SubCategoriesViewModel;

            ParentCategoryModel = categoryModel;

            base.Title = LocalizationHelper.GetString("ProductList");
            // The Title parameter hides the page property, so base.Title sets the page title and
            // Title here reads the parameter.
            SearchTextLabel.Text = Title.Substring(0, 1).ToUpperInvariant() + Title.Substring(1);
            SetDescriptionInfos();
        }

        private async void FilterProductsClicked(object sender, EventArgs e)
        {
            // Needs a response first, because the filter page's options are filled from the first
            // result.
            if (searchResponseModel != null)
            {
                // Unsubscribing first leaves one callback per page however often the button is
                // tapped. Without it, each visit would add another callback and run FilterList
                // again for every one.
                MessagingCenter.Unsubscribe<FilterPage, FilterGroupModel>(this, "FilterGroupHasBeenSet");
                MessagingCenter.Subscribe<FilterPage, FilterGroupModel>(this, "FilterGroupHasBeenSet", (MessagingCenterSender, arg) =>
                {
                    // A null group leaves the current filters and list unchanged.
                    if (arg != null)
                    {
                        filterGroup = arg;
                        SetFilterBadgeVisibility();
                        if (!IsPromotionList)
                        {
                            ShowJustPromotions = filterGroup.ShowJustPromotions;
                        }
                        FilterList();
                    }
                }, null);
                await Shell.Current.Navigation.PushAsync(new FilterPage(filterGroup));
            }
        }

        /// <summary>
        /// Eticet Badge view visiblitiy
        /// </summary>
        private void SetFilterBadgeVisibility()
        {
            // The badge shows when any price range, manufacturer or category is selected, or when
            // promotions only is set.
            if (filterGroup.SelectedPriceRenges.Count() > 0 ||
                filterGroup.SelectedManufacturers.Count() > 0 ||
                filterGroup.SelectedCategories.Count() > 0 ||
                filterGroup.ShowJustPromotions)
            {
                BadgeView.BadgeVisible = true;
            }
            else
            {
                BadgeView.BadgeVisible = false;
                // When no filter is active, the label is reset from the manufacturer name.
                if (!string.IsNullOrEmpty(currentManufacturerName))
                {
                    SearchTextLabel.Text = currentManufacturerName.Substring(0, 1).ToUpperInvariant() + currentManufacturerName.Substring(1);
                }
            }
        }

        private async void ChangeLayoutClicked(object sender, EventArgs e)
        {
            if (ViewModel.Products.Count == 0)
            {
                return;
            }

            var src = string.Empty;

            // Toggles between one and two columns. The button then shows the image for the other
            // span.
            if (CurrentPageItemsLayoutSpan == 1)
            {
                //small layout
                CurrentPageItemsLayoutSpan = 2;
                src = "Span1.png";
            }
            else
            {
                //larger layout
                CurrentPageItemsLayoutSpan = 1;
                src = "Span2.png";
            }

            ChangeLayoutButton.Source = src;

            //For scroll to position after chage layout
            ProductListView.Scrolled -= OnCollectionViewScrolled;
            ProductListView.ItemsLayout = new GridItemsLayout(CurrentPageItemsLayoutSpan, ItemsLayoutOrientation.Vertical);


            // A stale FirstVisibleItemIndex from a longer list would be out of range for
            // Products, so the scroll then goes to the first item.
            if (FirstVisibleItemIndex >= ViewModel.Products.Count)
            {
                FirstVisibleItemIndex = 0;
            }

            // The 100 ms delay gives the new layout time to apply before ScrollTo runs.
            Device.BeginInvokeOnMainThread(async () => { await DelayedScrollAsync(100, FirstVisibleItemIndex, false); });
        }

        /// <summary>
        /// The index must be valid for Products, since the item is looked up by index. The handler
        /// is reattached only after the scroll.
        /// </summary>
        public async Task DelayedScrollAsync(int delay, int lastKnownScrollPosition, bool scrollWithAnimation)
        {
            await Task.Delay(delay);
            ProductListView.ScrollTo(ViewModel.Products[lastKnownScrollPosition], position: ScrollToPosition.Start, animate: scrollWithAnimation);
            ProductListView.Scrolled += OnCollectionViewScrolled;
        }

        private void OnCollectionViewScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            FirstVisibleItemIndex = e.FirstVisibleItemIndex;           
			
            // Heights and insets are read lazily on the first scroll, when layout has produced
            // real bounds. The checks against 0 make each one a one-time measurement.
            if (InitialProductListViewHeight == 0 )
            {
                InitialProductListViewHeight = ProductListView.Bounds.Height;
            }

            if (InitialActionsContainerViewHeight == 0)
            {
                InitialActionsContainerViewHeight = ListActionsContainer.Bounds.Height + ListActionsContainer.Margin.Top + ListActionsContainer.Margin.Bottom;
            }

            if (safeInsets == 0)
            {
                safeInsets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
            }

            ToggleListActionsContainer(e);
            MoveContainer(e, SearchSummaryContainer);
            MoveContainer(e, SubCategoriesContainer);
            MoveProductListView(e);
        }

        private void ToggleListActionsContainer(ItemsViewScrolledEventArgs e)
        {
            // TranslationY is rounded and compared to 0, so a header that is partly through its
            // animation counts as moved.
            int topYValue = System.Convert.ToInt32(ListActionsContainer.TranslationY);
            const int translateDurationMs = 200;
            const int fadeDurationMs = 200;
            // Hides after a downward scroll of more than 5 at rest and shows again after an upward
            // scroll of more than 5. With a 60-high container and a 44 top inset, it slides to
            // -104. The animations are started but not awaited.
            if (topYValue==0 && (e.VerticalDelta > 5))
            {
                Task.WhenAll(
                    ListActionsContainer.TranslateTo(0, -(InitialActionsContainerViewHeight + safeInsets.Top), translateDurationMs, Easing.CubicIn),
                    ListActionsContainer.FadeTo(0.25, fadeDurationMs)
                    );
            }
            else if (topYValue != 0 && (e.VerticalDelta < 0) && (Math.Abs(e.VerticalDelta) > 5))
            {
                Task.WhenAll(
                    ListActionsContainer.TranslateTo(0, 0, translateDurationMs, Easing.CubicOut),
                    ListActionsContainer.FadeTo(1, fadeDurationMs)
                    );
            }
        }

        private void MoveProductListView(ItemsViewScrolledEventArgs e)
        {
            int topYValue = System.Convert.ToInt32(ProductListView.TranslationY);
            const int translateDurationMs = 200;
            const int fadeDurationMs = 200;
            // Uses thresholds of 15 down and 10 up, like MoveContainer, so the list and the
            // headers move together. While shifted up, its height grows by the actions container
            // height to fill the freed space.
            if (topYValue==0 && (e.VerticalDelta > 15))
            {
                Task.WhenAll(
                 ProductListView.TranslateTo(0, -(InitialActionsContainerViewHeight + safeInsets.Top), translateDurationMs, Easing.CubicIn),
                 ProductListView.FadeTo(1, fadeDurationMs),
                 ProductListView.LayoutTo(new Rectangle(ProductListView.Bounds.X, ProductListView.Bounds.Y, ProductListView.Bounds.Width, InitialProductListViewHeight + InitialActionsContainerViewHeight), translateDurationMs, Easing.CubicIn)
                 );
            }
            else if (topYValue != 0 && (e.VerticalDelta < 0) && (Math.Abs(e.VerticalDelta) > 10))
            {
                // Restores the offset and the height recorded on the first scroll.
                Task.WhenAll(
                 ProductListView.TranslateTo(0, 0, translateDurationMs, Easing.CubicOut),
                 ProductListView.FadeTo(1, fadeDurationMs),
                 ProductListView.LayoutTo(new Rectangle(ProductListView.Bounds.X, ProductListView.Bounds.Y, ProductListView.Bounds.Width, InitialProductListViewHeight), translateDurationMs, Easing.CubicIn)
                 );
            }
        }

        private void MoveContainer(ItemsViewScrolledEventArgs e, View view)
        {
            int topYValue = System.Convert.ToInt32(view.TranslationY);
            const int translateDurationMs = 200;
            const int fadeDurationMs = 200;
            // Fades to 1 in both branches, so the container only slides and stays opaque.
            if (topYValue == 0 && (e.VerticalDelta > 15))
            {
                Task.WhenAll(
                 view.TranslateTo(0, -(InitialActionsContainerViewHeight + safeInsets.Top), translateDurationMs, Easing.CubicIn),
                 view.FadeTo(1, fadeDurationMs)
                 );
            }
            else if (topYValue != 0 && (e.VerticalDelta < 0) && (Math.Abs(e.VerticalDelta) > 10))
            {
                Task.WhenAll(
                 view.TranslateTo(0, 0, translateDurationMs, Easing.CubicOut),
                 view.FadeTo(1, fadeDurationMs)
                 );
            }
        }

        /// <summary>
        /// Wraps the request with the spinner and the searching empty view, posting both to the
        /// main thread. The 50 ms delay lets a constructor finish before the request starts.
        /// </summary>
        private async void GetSearchResults(string text, int startPage, int categoryId)
        {
            await Task.Delay(50);
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
                ProductListView.EmptyView = Resources["SearchingEmptyView"];
            });

            await GetSearchResultsAsync(text, startPage, categoryId);

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async Task GetSearchResultsAsync(string text, int pageNumber, int categoryId)
        {
            // Cleared first so the old total doesn't show while a new query runs.
            TotalResultLabel.Text = string.Empty;

            var result = await WebApiService.SearchProductByText(text, pageNumber, ShowJustPromotions, filterGroup.SelectedPriceMin, filterGroup.SelectedPriceMax, (int)CurrentSortType, categoryId, filterGroup.SelectedCategoryIds, filterGroup.SelectedManufacturerIds);
            if (result.IsSucceed)
            {
                searchResponseModel = (SearchProductResponseModel)result.Data;

                // Appends to both lists. FilterList and ReSortList clear them beforehand, so page
                // 1 of a new query replaces the old rows.
                foreach (var item in searchResponseModel.Products)
                {
                    ViewModel.Products.Add(item);
                    ProductListBuffer.Add(item);
                }

                // Later pages reach the view through the same Products collection without
                // rebinding ItemsSource.
                if (CurrentPage == 1)
                {
                    ProductListView.ItemsSource = ViewModel.Products;
                }

                TotalResultLabel.Text = searchResponseModel.TotalRecord.ToString() + " " + LocalizationHelper.GetString("Product");

                if (FirstLoad)
                {
                    filterGroup.TotalRecord = searchResponseModel.TotalRecord;

                    filterGroup.Manufacturers = searchResponseModel.Manufacturers;
                    filterGroup.Categories = searchResponseModel.Categories;
                    
                    filterGroup.MaxPrice = searchResponseModel.MaxPrice;
                    filterGroup.MinPrice = searchResponseModel.MinPrice;
                    FirstLoad = false;
                }

                // A total of 0 switches to the no-result view. Otherwise the searching view stays,
                // and it appears only while the list is empty.
                if (searchResponseModel.TotalRecord == 0)
                {
                    ProductListView.EmptyView = Resources["NoResultEmptyView"];
                }
                else
                {
                    ProductListView.EmptyView = Resources["SearchingEmptyView"];
                }

                // Starts fetching the remaining pages into the buffer, with a fresh generation.
                StartAutoLoad();
            }
            else if(result.ShowError)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        private async void StartAutoLoad()
        {
            if (searchResponseModel != null)
            {
                // Any restart clears the stop flag that FilterList or ReSortList set. A loop that
                // was already running ends on its next check, because the generation has moved on.
                AutoLoadStopped = false;
                int generation = ++AutoLoadGeneration;
                // Paging resumes after the pages already in ProductListBuffer.
                int AutoloadCurrentPage = Math.Max(CurrentPage, (ProductListBuffer.Count + Constants.SearchPageSize - 1) / Constants.SearchPageSize);
                int totalPageCount = AutoloadCurrentPage * Constants.SearchPageSize;
                // With a page size of 20, a TotalRecord of 55 and 20 buffered items, the loop
                // fetches page 2 (40 < 55) and page 3 (60 >= 55), then stops. Each page is
                // awaited, so requests run one after another.
                while (totalPageCount < searchResponseModel.TotalRecord)
                {
                    if (AutoLoadStopped || generation != AutoLoadGeneration)
                        break;

                    AutoloadCurrentPage += 1;
                    await LoadMoreSearchResultsAsync(searchText, AutoloadCurrentPage, CurrentCategoryId);
                    totalPageCount = AutoloadCurrentPage * Constants.SearchPageSize;
                }
            }
        }

        private async Task LoadMoreSearchResultsAsync(string text, int pageNumber, int categoryId)
        {
            // Captured before the request and compared after it, so a restart during the request
            // is detected.
            int generation = AutoLoadGeneration;
            var result = await WebApiService.SearchProductByText(text, pageNumber, ShowJustPromotions, filterGroup.SelectedPriceMin, filterGroup.SelectedPriceMax, (int)CurrentSortType, categoryId, filterGroup.SelectedCategoryIds, filterGroup.SelectedManufacturerIds);
            if (result.IsSucceed)
            {
                // Pages that arrive after a stop or restart are dropped, so results from an old
                // query don't mix into the new buffer.
                if (!AutoLoadStopped && generation == AutoLoadGeneration)
                {
                    // Replaced with each page, so TotalRecord reflects the latest response.
                    searchResponseModel = (SearchProductResponseModel)result.Data;
                    foreach (var item in searchResponseModel.Products)
                    {
                        ProductListBuffer.Add(item);
                    }
                }
            }
            else if (result.ShowError)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        private async void SortListButtonClicked(object sender, EventArgs e)
        {
            var action = await DisplayActionSheet(LocalizationHelper.GetString("Sort"), LocalizationHelper.GetString("Cancel"), null,
                SortHelper.All.Select(type => type.ItemName)
                .ToArray());

            // A dismissed sheet or the Cancel choice leaves the sort unchanged.
            if (action != null && !action.Equals(LocalizationHelper.GetString("Cancel")))
            {
                // Maps the chosen display name back to its sort id. The names shown come from the
                // same SortHelper.All list.
                var s = SortHelper.All.Where(a => a.ItemName.Equals(action)).FirstOrDefault().ItemId;
                CurrentSortType = (SortType)Enum.ToObject(typeof(SortType), s);
                SortListButton.Text = SortHelper.GetItemName(CurrentSortType);
                ReSortList();
            }
        }

        private void FilterList()
        {
            // Clears both lists and stops the current loop before page 1 is requested again. The
            // new StartAutoLoad then clears the stop with a new generation.
            ViewModel.Products.Clear();
            ProductListBuffer.Clear();
            AutoLoadStopped = true;
            CurrentPage = 1;
            GetSearchResults(searchText, CurrentPage, CurrentCategoryId);
        }

        private void ReSortList()
        {
            // Same reset as FilterList, so the new sort order starts from page 1.
            ViewModel.Products.Clear();
            ProductListBuffer.Clear();
            AutoLoadStopped = true;
            CurrentPage = 1;
            GetSearchResults(searchText, CurrentPage, CurrentCategoryId);
        }

        private void OnCollectionViewRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            // BusyWithLoadFromBuffer blocks overlapping copies, because LoadMoreFromBuffer is
            // started without being awaited.
            if (!BusyWithLoadFromBuffer && searchResponseModel != null)
            {
                if (ViewModel.Products.Count < searchResponseModel.TotalRecord)
                {
                    // No chunk is moved while loading is stopped, such as when the page is hidden
                    // or a new query is resetting.
                    if (!AutoLoadStopped)
                    {
                        LoadMoreFromBuffer();
                    }
                }
                else
                {
                    // Once every record is shown, the loading footer is removed.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ProductListView.Footer = null;
                    });
                }
            }
        }

        [Obsolete]
        private async Task LoadMoreFromBuffer()
        {
            // Stays set until the copy on the main thread has finished.
            BusyWithLoadFromBuffer = true;

            ProductListView.Footer = Resources["CollectionFooterIndicatorView"];
            // Keeps the footer spinner visible for 500 ms before the rows are added.
            await Task.Delay(500);

            Device.BeginInvokeOnMainThread(() =>
            {
                int lastIndex = ViewModel.Products.Count;
                int pageCount = Constants.SearchPageSize;
                // iOS adds at most one page, fewer if the buffer holds less. Android adds
                // everything buffered but not yet shown. With a page size of 20, 40 shown and 55
                // buffered, iOS adds 15.
                Device.OnPlatform(iOS: () =>
                {
                    if (ProductListBuffer.Count - ViewModel.Products.Count < Constants.SearchPageSize)
                    {
                        pageCount = (ProductListBuffer.Count - ViewModel.Products.Count);
                    }
                },
                Android: () =>
                {
                    pageCount = (ProductListBuffer.Count - ViewModel.Products.Count);
                });

                // Rows are copied only when the buffer extends at least to the current shown count
                // and is not empty.
                if (lastIndex <= ProductListBuffer.Count && ProductListBuffer.Count != 0)
                {
                    var range = ProductListBuffer.GetRange(lastIndex, pageCount);
                    foreach (var item in range)
                    {
                        ViewModel.Products.Add(item);
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {
                    ProductListView.Footer = null;
                });
                BusyWithLoadFromBuffer = false;
            });
        }

        public async void OnCollectionViewSelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            var tappedProduct = e.CurrentSelection.FirstOrDefault() as ProductModel;
            if (ProductListView.SelectionMode == SelectionMode.Single && tappedProduct != null)
            {
                // Clearing the selection lets the same product be tapped again later. The
                // SelectionChanged it raises has no selected product, so it is ignored.
                ProductListView.SelectedItem = null;
                HandleProductDetailChanges();
                await Shell.Current.Navigation.PushAsync(new ProductDetailPage(tappedProduct.Id));
            }
        }
    }
}
