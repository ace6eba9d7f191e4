using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Views.Etailer;
using Valdelor.Etailer.Services;


namespace Valdelor.Etailer.Views.Etailer
{
    public partial class MasterPassPage : ContentPage
    {
#if LEFT_OUT // repeat of the constructor the main file's builds
        public MasterPassPage()
        {
            InitializeComponent();
        }
#endif

        private DataTemplate CreateCardTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout();
                // The row background follows the "MainBgColor" resource, so a theme change
                // recolors it without rebuilding the template.
                itemLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");

                var card = new PancakeView
                {
                    Margin = new Thickness(10, 5, 10, 5),
                    Padding = new Thickness(5),
                    BackgroundColor = Color.White,
                    CornerRadius = 8
                };

                var border = new Border { Thickness = 2 };
                // The border color tracks each card's IsSelected value, which is what draws the
                // highlighted border on the selected card.
                border.SetBinding(Border.ColorProperty,
                    new Binding("IsSelected", converter: FindConverter("SelectedToMainColorOrWhiteConverter")));
                card.Border = border;

                var removeItem = new SwipeItem
                {
                    Text = (string)new TranslateExtension { Text = "Remove" }.ProvideValue(null),
                    BackgroundColor = Color.Red
                };
                // Every row wires the same handler; the swiped card reaches OnDelete through the
                // sender's context.
                removeItem.Invoked += OnDelete;

                var swipeView = new SwipeView
                {
                    LeftItems = new SwipeItems { removeItem }
                };

                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    Padding = new Thickness(10, 5, 10, 5),
                    BackgroundColor = Color.White
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // The third row holds only the separator: 1 unit high on Android, 2 on iOS, and a
                // star row on other platforms.
                grid.RowDefinitions.Add(new RowDefinition
                {
                    Height = Device.RuntimePlatform == Device.Android
                        ? new GridLength(1)
                        : Device.RuntimePlatform == Device.iOS ? new GridLength(2) : GridLength.Star
                });
                // With star widths 10, 5 and 90, the image gets 10/105 of the width, a spacer
                // 5/105, and the labels 90/105.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });

                var cardImage = new Image
                {
                    WidthRequest = 30,
                    Source = "nocards",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(cardImage, 0);
                // The image spans all three rows so it sits beside both labels and the separator.
                Grid.SetRowSpan(cardImage, 3);
                Grid.SetColumn(cardImage, 0);
                grid.Children.Add(cardImage);

                grid.Children.Add(CreateCardLabel("Name", 0));
                grid.Children.Add(CreateCardLabel("Value1", 1));

                var separator = new BoxView
                {
                    BackgroundColor = Color.Gray,
                    HeightRequest = 1,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(separator, 2);
                Grid.SetColumn(separator, 0);
                // The separator spans all three columns, under the image as well as the labels.
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator);

                swipeView.Content = grid;
                card.Content = swipeView;
                itemLayout.Children.Add(card);
                return itemLayout;
            });
        }

        private static Label CreateCardLabel(string path, int row)
        {
            var label = new Label
            {
                HeightRequest = 30,
                FontSize = 16,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            label.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 2);
            return label;
        }

        private IValueConverter FindConverter(string key)
        {
            object value;
            // The page's own resources win; the application resources are checked only when the
            // key is absent here.
            if (!Resources.TryGetValue(key, out value) && Application.Current != null)
                Application.Current.Resources.TryGetValue(key, out value);
            // A missing key or a non-converter value gives null, so the binding then runs without
            // a converter.
            return value as IValueConverter;
        }
    }
}
