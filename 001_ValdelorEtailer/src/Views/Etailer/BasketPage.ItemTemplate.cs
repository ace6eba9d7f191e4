/*
 * Builds, in code, the view for one basket line: an outer StackLayout holding a rounded card with
 * the product image beside a three-row grid. The grid rows hold the name, note and delete
 * controls; the quantity stepper and subtotal; and the warnings text. Each control binds to the
 * item's properties by path. Each button also binds its BindingContext to the item and forwards
 * its clicks to handlers on the owning page held in root. Fonts, colours and converters come from
 * FindResource, which checks the page's resources before the application's, so root must be set
 * before LoadDataTemplate runs.
 */
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class BasketPage : ContentPage
    {
        private sealed partial class gp
        {
            /// <summary>
            /// The owning page supplies resource lookups and click handlers. It is first
            /// dereferenced by the FindResource call for the product name font, so a null here
            /// fails before any handler is attached.
            /// </summary>
            internal BasketPage root;

            /// <summary>
            /// Each call builds a fresh tree, so every item gets its own controls and name scope.
            /// The object return type matches the Func&lt;object&gt; shape that a Xamarin.Forms
            /// DataTemplate accepts.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var container = new StackLayout { Margin = new Thickness(5, 5, 5, 0) };
                // This is set as a dynamic resource rather than through FindResource, so the
                // background follows later changes to "MainBgColor", whereas FindResource values
                // are read once when the tree is built.
                container.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainBgColor");

                // Each container gets its own scope, so the "ProdNoteBadge" and "AmountLabel"
                // names registered below do not clash between items built by repeated calls.
                var nameScope = new NameScope();
                NameScope.SetNameScope(container, nameScope);

                var card = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(10, 5, 10, 0),
                    Padding = new Thickness(5),
                    BackgroundColor = Color.White,
                    CornerRadius = new CornerRadius(8)
                };
                var shadow = new ShadowMarkupExtension { Color = Color.LightGray };
                // The extension is evaluated by hand with a null service provider, and its
                // DropShadow result is assigned straight to the card.
                card.Shadow = ((IMarkupExtension<DropShadow>)shadow).ProvideValue(null);

                var row = new StackLayout { Orientation = StackOrientation.Horizontal };

                var productImage = new FFImageLoading.Forms.CachedImage
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 50,
                    WidthRequest = 50,
                    LoadingPlaceholder = ImageSource.FromFile("place_holder")
                };
                // The remote image is bound from ImageURL, and "place_holder" is shown until it
                // loads.
                productImage.SetBinding(FFImageLoading.Forms.CachedImage.SourceProperty, "ImageURL");
                row.Children.Add(productImage);

                var itemGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
                // Row 0 is fixed at 45 units. Row 1 is the only star row, so its weight of 50 just
                // means it takes all space left over. Row 2 sizes to the warnings content.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var headerGrid = new Grid
                {
                    Margin = new Thickness(5, 2, 5, 2),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(headerGrid, 0);
                // The star weights add up to 100, so they read as percentages. For example, 200
                // units of width split into 150, 24.5, 1 and 24.5 for the name, note, separator
                // and delete columns.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12.25, GridUnitType.Star) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12.25, GridUnitType.Star) });

                var productNameLabel = new Label
                {
                    VerticalTextAlignment = TextAlignment.Center,
                    MaxLines = 2,
                    FontFamily = (string)FindResource("CustomSemiBold"),
                    FontSize = 12,
                    TextColor = Color.FromRgb(46, 46, 46)
                };
                Grid.SetRow(productNameLabel, 0);
                Grid.SetColumn(productNameLabel, 0);
                productNameLabel.SetBinding(Label.TextProperty, "ProductName");
                headerGrid.Children.Add(productNameLabel);

                var noteLayout = new AbsoluteLayout { HorizontalOptions = LayoutOptions.Center };
                Grid.SetRow(noteLayout, 0);
                Grid.SetColumn(noteLayout, 1);

                var noteButton = new ImageButton
                {
                    Source = ImageSource.FromFile("write_note.png"),
                    BackgroundColor = Color.White
                };
                // Binding to "." hands the whole item to the button, so the sender of a click
                // carries the line it belongs to.
                noteButton.SetBinding(BindableObject.BindingContextProperty, ".");
                noteButton.Clicked += root.ProductNote_Clicked;
                AbsoluteLayout.SetLayoutFlags(noteButton, AbsoluteLayoutFlags.All);
                // With proportional flags, the bounds (0.5, 0.5, 1, 1) make the button fill the
                // whole AbsoluteLayout, centred.
                AbsoluteLayout.SetLayoutBounds(noteButton, new Rectangle(0.5, 0.5, 1, 1));
                noteLayout.Children.Add(noteButton);

                var noteBadge = new BadgeView();
                ((INameScope)nameScope).RegisterName("ProdNoteBadge", noteBadge);
                noteBadge.StyleId = "ProdNoteBadge";
                var noteConverter = (IValueConverter)FindResource("StringNullOrEmptyBoolConverter");
                // The badge's visibility follows OBProductNote as passed through the shared
                // converter resource, so it changes with the item's note.
                noteBadge.SetBinding(BadgeView.BadgeVisibleProperty, new Binding("OBProductNote", converter: noteConverter));
                noteBadge.SetValue(BadgeView.TextProperty, "3");
                noteBadge.SetValue(BadgeView.BadgeColorProperty, Color.LimeGreen);
                noteBadge.SetValue(BadgeView.BadgeTextVisibleProperty, false);
                noteBadge.SetValue(BadgeView.BadgeRadiusProperty, 8);
                AbsoluteLayout.SetLayoutFlags(noteBadge, AbsoluteLayoutFlags.All);
                // The badge takes 30% of the layout's width and height. An x of 1 pins its right
                // edge to the right edge, and a y of 0.1 places it near the top, over the note
                // button's corner.
                AbsoluteLayout.SetLayoutBounds(noteBadge, new Rectangle(1, 0.1, 0.3, 0.3));
                noteLayout.Children.Add(noteBadge);
                headerGrid.Children.Add(noteLayout);

                var separator = new BoxView
                {
                    HeightRequest = 13,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    Color = Color.Gray
                };
                // No row is set, so the separator sits in row 0 with the other header controls.
                // Its width comes from the 0.5-star column.
                Grid.SetColumn(separator, 2);
                headerGrid.Children.Add(separator);

                var deleteButton = new ImageButton
                {
                    Source = ImageSource.FromFile("close.png"),
                    VerticalOptions = LayoutOptions.Center,
                    CornerRadius = 5,
                    Padding = new Thickness(2),
                    HeightRequest = 30,
                    BackgroundColor = Color.White
                };
                Grid.SetColumn(deleteButton, 3);
                // Like the note button, the delete button carries its item as its BindingContext
                // when the page's handler receives the click.
                deleteButton.SetBinding(BindableObject.BindingContextProperty, ".");
                deleteButton.Clicked += root.DeleteCartItem_Clicked;
                headerGrid.Children.Add(deleteButton);
                itemGrid.Children.Add(headerGrid);

                var amountLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(5, 2, 5, 2),
                    IsClippedToBounds = true
                };
                Grid.SetRow(amountLayout, 1);

                var amountGrid = new Grid();
                // The stepper column is fixed at 150 units, and the subtotal takes all remaining
                // width because it is the only star column.
                amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(150) });
                amountGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35, GridUnitType.Star) });

                var quantityFrame = new Frame
                {
                    Padding = new Thickness(5),
                    Margin = new Thickness(0),
                    CornerRadius = 5f,
                    HasShadow = false,
                    BorderColor = (Color)FindResource("MainColor")
                };
                Grid.SetColumn(quantityFrame, 0);

                var quantityLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 35
                };

                // Android and iOS get a radius of 5. Other platforms keep the property's
                // registered default, which must be unboxed from object.
                int buttonCornerRadius = Device.RuntimePlatform == Device.Android || Device.RuntimePlatform == Device.iOS
                    ? 5
                    : (int)Button.CornerRadiusProperty.DefaultValue;

                var minusButton = new Button
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Margin = new Thickness(2),
                    BackgroundColor = (Color)FindResource("MainColor"),
                    CornerRadius = buttonCornerRadius,
                    FontFamily = (string)FindResource("CustomSemiBold"),
                    FontSize = 15,
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "-",
                    TextColor = (Color)FindResource("ButtonTextColor"),
                    WidthRequest = 25
                };
                minusButton.SetBinding(BindableObject.BindingContextProperty, ".");
                // The button does not change Quantity itself. It passes the click, with the item
                // as its context, to the page.
                minusButton.Clicked += root.DecreaseButtonClicked;
                quantityLayout.Children.Add(minusButton);

                var amountLabel = new Label
                {
                    FontFamily = (string)FindResource("CustomLight"),
                    FontSize = 12,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)FindResource("QuantityTextColor"),
                    MaxLines = 1,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 30
                };
                ((INameScope)nameScope).RegisterName("AmountLabel", amountLabel);
                amountLabel.StyleId = "AmountLabel";
                // The shown quantity changes only through the binding, when the item's Quantity
                // changes.
                amountLabel.SetBinding(Label.TextProperty, "Quantity");
                quantityLayout.Children.Add(amountLabel);

                var unitLabel = new Label
                {
                    FontFamily = (string)FindResource("CustomLight"),
                    FontSize = 11,
                    HorizontalTextAlignment = TextAlignment.Start,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)FindResource("QuantityTextColor"),
                    MaxLines = 1,
                    WidthRequest = 30,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                unitLabel.SetBinding(Label.TextProperty, "OBProductSaleUnit");
                quantityLayout.Children.Add(unitLabel);

                var plusButton = new Button
                {
                    BackgroundColor = (Color)FindResource("MainColor"),
                    Margin = new Thickness(2),
                    CornerRadius = buttonCornerRadius,
                    FontFamily = (string)FindResource("CustomSemiBold"),
                    FontSize = 15,
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Text = "+",
                    TextColor = (Color)FindResource("ButtonTextColor"),
                    WidthRequest = 25
                };
                plusButton.SetBinding(BindableObject.BindingContextProperty, ".");
                // This mirrors the minus button: the item is the BindingContext and the click goes
                // to the page's increase handler.
                plusButton.Clicked += root.IncreaseButtonClicked;
                quantityLayout.Children.Add(plusButton);

                quantityFrame.Content = quantityLayout;
                amountGrid.Children.Add(quantityFrame);

                var subTotalLayout = new StackLayout
                {
                    Margin = new Thickness(10, 0, 10, 0),
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 45
                };
                Grid.SetColumn(subTotalLayout, 1);

                var subTotalLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("CustomSemiBold"),
                    FontSize = 15,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = (Color)FindResource("MainColor"),
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The subtotal text is bound as already formatted, so this label does no number
                // formatting.
                subTotalLabel.SetBinding(Label.TextProperty, "OBFormattedSubTotal");
                subTotalLayout.Children.Add(subTotalLabel);
                amountGrid.Children.Add(subTotalLayout);

                amountLayout.Children.Add(amountGrid);
                itemGrid.Children.Add(amountLayout);

                var warningsLayout = new StackLayout
                {
                    Margin = new Thickness(2),
                    Orientation = StackOrientation.Vertical
                };
                Grid.SetRow(warningsLayout, 2);
                var warningsConverter = (IValueConverter)FindResource("StringNullOrEmptyBoolConverter");
                // The whole warnings block is shown or hidden through the same converter used for
                // the note badge, applied here to FormattedWarnings.
                warningsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("FormattedWarnings", converter: warningsConverter));

                var warningsLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontFamily = (string)FindResource("CustomSemiBold"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Red,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // The same FormattedWarnings value drives both the text and the visibility of its
                // container.
                warningsLabel.SetBinding(Label.TextProperty, "FormattedWarnings");
                warningsLayout.Children.Add(warningsLabel);
                itemGrid.Children.Add(warningsLayout);

                row.Children.Add(itemGrid);
                // The tree is assembled bottom-up: the image and grid go into the row, the row
                // into the card, and the card into the container that is returned.
                card.Content = row;
                container.Children.Add(card);
                return container;
            }

            /// <summary>
            /// Callers cast the result to string, Color or IValueConverter, so a value of the wrong
            /// type for a key throws InvalidCastException at the call site.
            /// </summary>
            private object FindResource(string key)
            {
                // The page's own dictionary wins when it has the key. The null check allows a page
                // without local resources.
                if (root.Resources != null && root.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                // The fallback reads the application dictionary by indexer, which throws if the
                // key is absent there as well.
                var appValue = Application.Current.Resources[key];
                // Font family resources declared as OnPlatform<string> are converted to the
                // current platform's string, so the (string) casts at the call sites succeed. Any
                // other value is returned unchanged.
                return appValue is OnPlatform<string> font ? (string)font : appValue;
            }
        }
    }
}
