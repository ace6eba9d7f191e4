using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Helpers;
using Xamarin.Essentials;
using Scandit.BarcodePicker.Unified.Abstractions;
using System.Net.Http;
using Newtonsoft.Json;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class CheckoutOrderAddressPage : ContentPage
    {
#if LEFT_OUT // another app's constructor; the main file's builds
        public CheckoutOrderAddressPage()
        {
            InitializeComponent();
            BindingContext = this;
        }
#endif

        /// <summary>
        /// Looks in the page's own resources first, then the application's, so a page-level entry
        /// overrides an app-wide one with the same key. Returns null when neither has the key.
        /// </summary>
        private object FindResourceValue(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Xamarin.Forms.Application.Current != null && Xamarin.Forms.Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        /// <summary>
        /// Builds one delivery-address card for a list's item template; each call returns a fresh
        /// layout, so nothing is shared between items. The item's binding context must expose
        /// IsSelected, Description, Address1, DistrictName and FormattedStateProvinceName.
        /// </summary>
        private object LoadDeliveryAddressTemplate()
        {
            var itemLayout = new StackLayout
            {
                BackgroundColor = Xamarin.Forms.Color.Transparent
            };

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += DeliveryAddressListTapGestureRecognizer_Tapped;
            // Binds the recognizer's context to the item itself so the tap handler receives the
            // tapped address rather than the page.
            tapGestureRecognizer.SetBinding(BindableObject.BindingContextProperty, new Binding("."));
            itemLayout.GestureRecognizers.Add(tapGestureRecognizer);

            var card = new Xamarin.Forms.PancakeView.PancakeView
            {
                Margin = new Thickness(5),
                Padding = new Thickness(10),
                CornerRadius = new CornerRadius(10),
                BackgroundColor = Xamarin.Forms.Color.White
            };

            var cardBorder = new Xamarin.Forms.PancakeView.Border
            {
                Thickness = 2
            };
            // The border colour follows IsSelected through a converter, so selection shows as an
            // outline without any code in the tap handler touching the view.
            cardBorder.SetBinding(Xamarin.Forms.PancakeView.Border.ColorProperty,
                new Binding("IsSelected", converter: (IValueConverter)FindResourceValue("SelectedToMainColorOrWhiteConverter")));
            card.Border = cardBorder;

            var cardGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 5)
            };
            // Star widths split the card 10 to 90, giving the checkbox a tenth of the width and
            // the address block the rest.
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            cardGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90, GridUnitType.Star) });

            var selectedCheckBox = new CheckBox
            {
                Color = (Xamarin.Forms.Color)FindResourceValue("MainColor")
            };
            // Two-way so ticking the box writes IsSelected back to the item, which in turn
            // recolours the card border bound to the same property.
            selectedCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected", BindingMode.TwoWay));
            Grid.SetColumn(selectedCheckBox, 0);
            cardGrid.Children.Add(selectedCheckBox);

            // Shares column 0 with the checkbox and is added after it, so it is drawn on top of
            // it.
            var spacerLayout = new StackLayout();
            Grid.SetColumn(spacerLayout, 0);
            cardGrid.Children.Add(spacerLayout);

            var addrGrid = new Grid
            {
                StyleId = "addrGrid"
            };
            Grid.SetColumn(addrGrid, 1);
            // Four auto-height rows, one per address line; a row whose label is hidden collapses
            // to zero, so empty fields leave no gap.
            addrGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addrGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addrGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            addrGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var descriptionLabel = new Label
            {
                FontSize = 14,
                TextColor = (Xamarin.Forms.Color)FindResourceValue("MainColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(descriptionLabel, 0);
            // Each line is hidden when its field is null or empty, using the shared converter.
            descriptionLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Description", converter: (IValueConverter)FindResourceValue("StringNullOrEmptyBoolConverter")));
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
            // A dynamic resource, so the font follows later changes to the CustomBold entry
            // instead of being read once like the colours.
            descriptionLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            addrGrid.Children.Add(descriptionLabel);

            var addressLabel = new Label
            {
                FontSize = 12,
                TextColor = (Xamarin.Forms.Color)FindResourceValue("DarkFontColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(addressLabel, 1);
            addressLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Address1", converter: (IValueConverter)FindResourceValue("StringNullOrEmptyBoolConverter")));
            addressLabel.SetBinding(Label.TextProperty, new Binding("Address1"));
            addressLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            addrGrid.Children.Add(addressLabel);

            var districtLabel = new Label
            {
                TextColor = (Xamarin.Forms.Color)FindResourceValue("DarkFontColor"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(districtLabel, 2);
            // Unlike the other lines, the district's font family and size come from converters on
            // the district text itself rather than fixed values or dynamic resources.
            districtLabel.SetBinding(Label.FontFamilyProperty,
                new Binding("DistrictName", converter: (IValueConverter)FindResourceValue("StringBoldConverter")));
            districtLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("DistrictName", converter: (IValueConverter)FindResourceValue("StringNullOrEmptyBoolConverter")));
            districtLabel.SetBinding(Label.TextProperty, new Binding("DistrictName"));
            districtLabel.SetBinding(Label.FontSizeProperty,
                new Binding("DistrictName", converter: (IValueConverter)FindResourceValue("FontSizeConverter")));
            addrGrid.Children.Add(districtLabel);

            var stateProvinceLabel = new Label
            {
                TextColor = (Xamarin.Forms.Color)FindResourceValue("DarkFontColor"),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(stateProvinceLabel, 3);
            stateProvinceLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("FormattedStateProvinceName", converter: (IValueConverter)FindResourceValue("StringNullOrEmptyBoolConverter")));
            stateProvinceLabel.SetBinding(Label.TextProperty, new Binding("FormattedStateProvinceName"));
            stateProvinceLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            addrGrid.Children.Add(stateProvinceLabel);

            // Added after the checkbox column's children, and only once all four labels are in
            // place.
            cardGrid.Children.Add(addrGrid);
            card.Content = cardGrid;
            itemLayout.Children.Add(card);
            return itemLayout;
        }
    }
}
