/*
 * Builds the whole product list page in code: shared resources for empty and footer views and the
 * product template selector, then a stack holding the sort, filter and layout bar, the search
 * summary with category description and image carousel, a hidden subcategory strip and a
 * two-column product list, with an activity indicator overlaid. The fields keep these controls so
 * the page's handlers can update and animate them.
 */
using Lottie.Forms;
using Valdelor.Etailer.Converters;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class ProductListPage : ContentPage
    {
        private PancakeView ListActionsContainer;
        private Button SortListButton;
        private ImageButton FilterProductsButton;
        private BadgeView BadgeView;
        private ImageButton ChangeLayoutButton;
        private Grid SearchSummaryContainer;
        private Label SearchTextLabel;
        private Label TotalResultLabel;
        private PancakeView CategoryDescriptionContainer;
        private Label CategoryDescriptionLabel;
        /// <summary>
        /// Starts hidden; SetDescriptionInfos shows it only when the category has description
        /// images.
        /// </summary>
        private Grid CategoryDescriptionImagesContainer;
        private CarouselView CategoryDescriptionImagesCarouselView;
        private IndicatorView indicatorView;
        private StackLayout SubCategoriesContainer;
        /// <summary>
        /// Its items bind to Categories on the inherited binding context.
        /// </summary>
        private CollectionView SubCategoryCollectionView;
        private CollectionView ProductListView;
        /// <summary>
        /// Added to the page grid after the main stack, so it draws over the list in the same cell.
        /// </summary>
        private ActivityIndicator indicator;

        /// <summary>
        /// Builds the whole page in code. Each template loader gets its parentValues only after its
        /// DataTemplate exists, because that array includes the template itself.
        /// </summary>
        private void InitializeComponent()
        {
            object StaticResource(string key) => Application.Current.Resources[key] is OnPlatform<string> font ? (string)font : Application.Current.Resources[key];
            string Translate(string text) => (string)new TranslateExtension { Text = text }.ProvideValue(null);

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("StringNullOrEmptyBoolConverter", new StringNullOrEmptyBoolConverter());

            var noItemLabel = new Label
            {
                Text = Translate("NoItemToShow"),
                Margin = new Thickness(10, 25, 10, 10),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center
            };
            noItemLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            resources.Add("NoResultEmptyView", new ContentView { Content = new StackLayout { Children = { noItemLabel } } });

            var searchingAnimation = new AnimationView
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Animation = "noItem_in_list.json",
                HeightRequest = 250,
                WidthRequest = 250,
                AutoPlay = true,
                RepeatMode = RepeatMode.Reverse
            };
            resources.Add("SearchingEmptyView", new ContentView { Content = new StackLayout { Children = { searchingAnimation } } });

            var footerIndicator = new ActivityIndicator
            {
                IsRunning = true,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            footerIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "IndicatorBackgroundColor");
            resources.Add("CollectionFooterIndicatorView", new ContentView { Content = new StackLayout { HeightRequest = 50, Children = { footerIndicator } } });

            var gridTemplate1 = WidgetTemplate;
            resources.Add("gridTemplate1", gridTemplate1);

            var gridTemplate2 = WidgetTemplate2;
            resources.Add("gridTemplate2", gridTemplate2);

            var gridTemplate3 = WidgetTemplate3;
            resources.Add("gridTemplate3", gridTemplate3);

            var gridTemplate4 = WidgetTemplate4;
            resources.Add("gridTemplate4", gridTemplate4);

            var widgetZoneTemplateSelector = new WidgetZonePartialViewDataTemplateSelector
            {
                GridTemplate1 = gridTemplate1,
                GridTemplate2 = gridTemplate2,
                GridTemplate3 = gridTemplate3,
                GridTemplate4 = gridTemplate4
            };
            resources.Add("widgetZonePartialViewDataTemplateSelector", widgetZoneTemplateSelector);

            SetDynamicResource(BackgroundColorProperty, "MainBgColor");

            var pageGrid = new Grid();
            var mainStack = new StackLayout();

            // List actions: sort, filter and layout switch
            var sortLabel = new Label
            {
                FontFamily = (string)StaticResource("CustomBold"),
                FontSize = 14,
                Text = Translate("Sort"),
                TextColor = Color.FromRgb(37, 37, 37),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            SortListButton = new Button
            {
                FontFamily = (string)StaticResource("CustomSemiBold"),
                FontSize = 12,
                TextColor = Color.DarkGray,
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            SortListButton.Clicked += SortListButtonClicked;

            FilterProductsButton = new ImageButton
            {
                Source = "filter",
                Padding = new Thickness(2),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            FilterProductsButton.Clicked += FilterProductsClicked;
            AbsoluteLayout.SetLayoutFlags(FilterProductsButton, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(FilterProductsButton, new Rectangle(0.5, 0.5, 1, 1));

            BadgeView = new BadgeView();
            BadgeView.SetValue(BadgeView.TextProperty, "3");
            BadgeView.SetValue(BadgeView.BadgeColorProperty, Color.LimeGreen);
            BadgeView.SetValue(BadgeView.BadgeTextVisibleProperty, false);
            BadgeView.SetValue(BadgeView.BadgeRadiusProperty, 8);
            AbsoluteLayout.SetLayoutFlags(BadgeView, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(BadgeView, new Rectangle(1, 0.1, 0.3, 0.3));

            var filterLayout = new AbsoluteLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                WidthRequest = 30
            };
            filterLayout.Children.Add(FilterProductsButton);
            filterLayout.Children.Add(BadgeView);

            ChangeLayoutButton = new ImageButton
            {
                Source = "Span1",
                Padding = new Thickness(2),
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                WidthRequest = 30
            };
            ChangeLayoutButton.Clicked += ChangeLayoutClicked;

            var listActionsStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { sortLabel, SortListButton, filterLayout, ChangeLayoutButton }
            };

            ListActionsContainer = new PancakeView
            {
                Margin = new Thickness(5, 10, 5, 0),
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                Shadow = new ShadowMarkupExtension { Color = Color.LightGray }.ProvideValue(null),
                Content = listActionsStack
            };
            mainStack.Children.Add(ListActionsContainer);

            // Search summary, category description and images
            var mobileAutoHeight = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                ? GridLength.Auto
                : GridLength.Star;

            SearchSummaryContainer = new Grid();
            SearchSummaryContainer.RowDefinitions.Add(new RowDefinition { Height = mobileAutoHeight });
            SearchSummaryContainer.RowDefinitions.Add(new RowDefinition { Height = mobileAutoHeight });
            SearchSummaryContainer.RowDefinitions.Add(new RowDefinition { Height = mobileAutoHeight });

            var searchSummaryGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            searchSummaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
            searchSummaryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75) });

            SearchTextLabel = new Label
            {
                MaxLines = 2,
                FontFamily = (string)StaticResource("CustomBold"),
                FontSize = 13,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(SearchTextLabel, 0);
            Grid.SetColumn(SearchTextLabel, 0);
            SearchTextLabel.SetDynamicResource(Label.TextColorProperty, "MainColor");
            searchSummaryGrid.Children.Add(SearchTextLabel);

            TotalResultLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                FontFamily = (string)StaticResource("CustomBold"),
                FontSize = 12,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(TotalResultLabel, 0);
            Grid.SetColumn(TotalResultLabel, 1);
            TotalResultLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            searchSummaryGrid.Children.Add(TotalResultLabel);

            var searchSummaryPanel = new PancakeView
            {
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(5, 0, 5, 0),
                BackgroundColor = Color.White,
                Content = searchSummaryGrid
            };
            Grid.SetRow(searchSummaryPanel, 0);
            SearchSummaryContainer.Children.Add(searchSummaryPanel);

            CategoryDescriptionLabel = new Label
            {
                FontFamily = (string)StaticResource("CustomBold"),
                FontSize = 12,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            CategoryDescriptionLabel.SetDynamicResource(Label.TextColorProperty, "TextColorLight");

            CategoryDescriptionContainer = new PancakeView
            {
                Shadow = new ShadowMarkupExtension { Color = Color.LightGray }.ProvideValue(null),
                Margin = new Thickness(5, 0, 5, 0),
                Padding = new Thickness(5, 0, 5, 0),
                BackgroundColor = Color.White,
                Content = new StackLayout { Children = { CategoryDescriptionLabel } }
            };
            Grid.SetRow(CategoryDescriptionContainer, 1);
            SearchSummaryContainer.Children.Add(CategoryDescriptionContainer);

            CategoryDescriptionImagesContainer = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                IsVisible = false
            };
            Grid.SetRow(CategoryDescriptionImagesContainer, 2);
            var carouselHeight = Device.Idiom == TargetIdiom.Phone
                ? new GridLength(116)
                : Device.Idiom == TargetIdiom.Tablet ? new GridLength(230) : GridLength.Star;
            CategoryDescriptionImagesContainer.RowDefinitions.Add(new RowDefinition { Height = carouselHeight });
            CategoryDescriptionImagesContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

            indicatorView = new IndicatorView
            {
                Margin = new Thickness(0, 5, 0, 0),
                IndicatorSize = 7
            };
            Grid.SetRow(indicatorView, 1);
            indicatorView.SetDynamicResource(IndicatorView.IndicatorColorProperty, "TextColorLight");
            indicatorView.SetDynamicResource(IndicatorView.SelectedIndicatorColorProperty, "MainColor");

            CategoryDescriptionImagesCarouselView = new CarouselView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never
            };
            Grid.SetRow(CategoryDescriptionImagesCarouselView, 0);
            CategoryDescriptionImagesCarouselView.SetBinding(ItemsView.ItemsSourceProperty, "BaseItems");
            CategoryDescriptionImagesCarouselView.IndicatorView = indicatorView;
            var categoryImageTemplate = CategoryImageTemplate;
            CategoryDescriptionImagesCarouselView.ItemTemplate = categoryImageTemplate;
            CategoryDescriptionImagesContainer.Children.Add(CategoryDescriptionImagesCarouselView);
            CategoryDescriptionImagesContainer.Children.Add(indicatorView);
            SearchSummaryContainer.Children.Add(CategoryDescriptionImagesContainer);
            mainStack.Children.Add(SearchSummaryContainer);

            // Subcategories
            SubCategoriesContainer = new StackLayout
            {
                Padding = new Thickness(0),
                HeightRequest = 60,
                IsVisible = false
            };

            var subCategoriesPanel = new PancakeView
            {
                Margin = new Thickness(5, 1, 5, 1),
                CornerRadius = new CornerRadius(5),
                ClassId = "CustomerSpecial"
            };
            subCategoriesPanel.SetDynamicResource(BackgroundColorProperty, "SubCategoriesListBackgroundColor");

            SubCategoryCollectionView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Horizontal) { Span = 1 }
            };
            SubCategoryCollectionView.SetBinding(ItemsView.ItemsSourceProperty, "Categories");
            SubCategoryCollectionView.SelectionChanged += SubCategoryCollectionView_SelectionChanged;
            var subCategoryTemplateLoader = new tw();
            var subCategoryTemplate = new DataTemplate(subCategoryTemplateLoader.LoadDataTemplate);
            subCategoryTemplateLoader.parentValues = new object[]
            {
                subCategoryTemplate, SubCategoryCollectionView, subCategoriesPanel,
                SubCategoriesContainer, mainStack, pageGrid, this
            };
            SubCategoryCollectionView.ItemTemplate = subCategoryTemplate;
            subCategoriesPanel.Content = SubCategoryCollectionView;
            SubCategoriesContainer.Children.Add(subCategoriesPanel);
            mainStack.Children.Add(SubCategoriesContainer);

            // Products
            ProductListView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                RemainingItemsThreshold = 1,
                ItemTemplate = widgetZoneTemplateSelector,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { Span = 2 }
            };
            ProductListView.RemainingItemsThresholdReached += OnCollectionViewRemainingItemsThresholdReached;
            ProductListView.Scrolled += OnCollectionViewScrolled;
            ProductListView.SelectionChanged += OnCollectionViewSelectionChangedAsync;
            mainStack.Children.Add(ProductListView);

            pageGrid.Children.Add(mainStack);

            indicator = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25
            };
            indicator.SetDynamicResource(ActivityIndicator.ColorProperty, "IndicatorBackgroundColor");
            pageGrid.Children.Add(indicator);

            Content = pageGrid;
        }
    }
}
