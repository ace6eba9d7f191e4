/*
 * Builds, in code, the item template for the invoice address list on the checkout address page.
 * Each item is a tappable white card with rounded corners that holds a checkbox and four lines of
 * address text. The card border color and the checkbox both follow the item's IsSelected value.
 * Colors and the converter are looked up through GetStaticResource, which checks the page's
 * resources before the application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class CheckoutOrderAddressPage : ContentPage
    {
        private DataTemplate CreateInvoiceAddressItemTemplate()
        {
            // The factory runs once for each item the list creates, so every card gets its own
            // views and its own gesture recognizer.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    BackgroundColor = Color.Transparent
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += InvoiceAddressListTapGestureRecognizer_Tapped;
                // Binding to "." gives the recognizer the list item itself as its context, so the
                // Tapped sender carries the address that was tapped.
                tapGestureRecognizer.SetBinding(BindableObject.BindingContextProperty, ".");
                itemLayout.GestureRecognizers.Add(tapGestureRecognizer);

                var border = new Border
                {
                    Thickness = 2
                };
                // The converter maps IsSelected to a border color, so only the selected card shows
                // a colored outline. The cast fails if the resource under that key is not an
                // IValueConverter.
                border.SetBinding(Border.ColorProperty, new Binding("IsSelected",
                    converter: (IValueConverter)GetStaticResource("SelectedToMainColorOrWhiteConverter")));

                var card = new PancakeView
                {
                    Margin = new Thickness(5),
                    BackgroundColor = Color.White,
                    Padding = new Thickness(10),
                    CornerRadius = new CornerRadius(10),
                    Border = border
                };

                var cardGrid = new Grid();
                // The star widths 10 and 90 split the card's width 10% and 90%, giving the
                // checkbox column one tenth of the width.
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });

                var selectedCheckBox = new CheckBox
                {
                    Color = (Color)GetStaticResource("MainColor")
                };
                selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, "IsSelected");
                Grid.SetColumn(selectedCheckBox, 0);
                cardGrid.Children.Add(selectedCheckBox);

                var spacer = new StackLayout();
                Grid.SetColumn(spacer, 0);
                cardGrid.Children.Add(spacer);

                var addressGrid = new Grid();
                Grid.SetColumn(addressGrid, 1);
                // There are four auto-height rows, one for each label added below. Each label's
                // index picks its row.
                for (int row = 0; row < 4; row++)
                {
                    addressGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                }

                addressGrid.Children.Add(CreateAddressLabel(0, "Description", "MainColor"));
                addressGrid.Children.Add(CreateAddressLabel(1, "Address1", "DarkFontColor"));
                addressGrid.Children.Add(CreateAddressLabel(2, "DistrictName", "DarkFontColor"));
                addressGrid.Children.Add(CreateAddressLabel(3, "FormattedStateProvinceName", "DarkFontColor"));

                cardGrid.Children.Add(addressGrid);
                card.Content = cardGrid;
                itemLayout.Children.Add(card);
                return itemLayout;
            });
        }

        /// <summary>
        /// Builds one semi-bold 12-point label, places it in the given grid row and binds its text
        /// to the item property named by bindingPath.
        /// </summary>
        private Label CreateAddressLabel(int row, string bindingPath, string textColorKey)
        {
            var label = new Label
            {
                TextColor = (Color)GetStaticResource(textColorKey),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(label, row);
            label.SetBinding(Label.TextProperty, bindingPath);
            label.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            return label;
        }

        private object GetStaticResource(string key)
        {
            // A page resource overrides an application resource that has the same key. The
            // application dictionary is used only when the page has no entry for that key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
