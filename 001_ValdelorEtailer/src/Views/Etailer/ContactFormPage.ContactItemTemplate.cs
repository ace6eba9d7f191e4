/*
 * Builds, in code, the view for one contact row: a white rounded card holding a four-column grid
 * with the name and a current-zone badge, a location icon, a call icon and the phone number. Every
 * value comes from bindings against the row's BindingContext, using Name, IsCurrentZone, Latitude
 * and Phone. Taps on the icons and the number go to handlers on the page. FindResource resolves
 * the converters and the one fixed font, first from the page's own resources and then from the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Views;
using Valdelor.Etailer.Helpers;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PancakeView;
using HtmlAgilityPack;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class ContactFormPage : ContentPage
    {
        private View LoadContactTemplate()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                HeightRequest = 60
            };
            // Star widths split the row in the ratio 50:10:10:30, so a 300-unit-wide grid gives
            // columns of 150, 30, 30 and 90.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

            var nameLabel = new Label
            {
                Padding = new Thickness(5, 0, 5, 0),
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            // SetDynamicResource keeps the font and colour linked to the resource, so later
            // changes to the resource still reach this label.
            nameLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            nameLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");

            var zoneIcon = new Image
            {
                Aspect = Aspect.AspectFit,
                HeightRequest = 10,
                Source = "zone_capasity",
                WidthRequest = 15
            };

            var zoneLabel = new Label
            {
                Text = (string)new TranslateExtension { Text = "DeliveryStore" }.ProvideValue(null),
                FontFamily = (string)FindResource("CustomSemiBold"),
                FontSize = 11,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Green
            };

            var zoneStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // The badge as a whole, icon and text together, is shown only for the item flagged as
            // the current zone.
            zoneStack.SetBinding(VisualElement.IsVisibleProperty, "IsCurrentZone");
            zoneStack.Children.Add(zoneIcon);
            zoneStack.Children.Add(zoneLabel);

            var nameStack = new StackLayout
            {
                Padding = new Thickness(5, 0, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical
            };
            nameStack.Children.Add(nameLabel);
            nameStack.Children.Add(zoneStack);

            var nameColumn = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(nameColumn, 0);
            Grid.SetColumn(nameColumn, 0);
            nameColumn.Children.Add(nameStack);
            grid.Children.Add(nameColumn);

            var locationImage = new Image
            {
                Margin = new Thickness(5),
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "location"
            };
            Grid.SetRow(locationImage, 0);
            Grid.SetColumn(locationImage, 1);
            // Binding the context to "." sets the image's BindingContext to the row item itself,
            // explicitly rather than by inheritance.
            locationImage.SetBinding(BindableObject.BindingContextProperty, ".");
            // Visibility depends on the item's Latitude, as turned into a bool by the converter
            // from resources.
            locationImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Latitude", converter: (IValueConverter)FindResource("LocationLatitudeToBoolConvert")));
            var locationTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            locationTap.Tapped += OnLocationImageTapped;
            locationImage.GestureRecognizers.Add(locationTap);
            grid.Children.Add(locationImage);

            var phoneImage = new Image
            {
                Margin = new Thickness(5),
                HeightRequest = 15,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Source = "outgoing_call"
            };
            Grid.SetRow(phoneImage, 0);
            Grid.SetColumn(phoneImage, 2);
            // The call icon's visibility depends on Phone through the converter found under this
            // key.
            phoneImage.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("Phone", converter: (IValueConverter)FindResource("StringNullOrEmptyBoolConverter")));
            var phoneImageTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            phoneImageTap.Tapped += OnPhoneImageTapped;
            phoneImage.GestureRecognizers.Add(phoneImageTap);
            grid.Children.Add(phoneImage);

            var phoneLabel = new Label
            {
                FontSize = 13,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(phoneLabel, 0);
            Grid.SetColumn(phoneLabel, 3);
            phoneLabel.SetBinding(Label.TextProperty, "Phone");
            phoneLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomBold");
            phoneLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            var phoneLabelTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // The number has its own tap handler, separate from the icon's, so the two can act
            // differently.
            phoneLabelTap.Tapped += OnPhoneLabelTapped;
            phoneLabel.GestureRecognizers.Add(phoneLabelTap);
            grid.Children.Add(phoneLabel);

            var card = new PancakeView
            {
                Margin = new Thickness(10, 5, 10, 0),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                CornerRadius = 5,
                Content = grid
            };

            // The extra 10 units over the grid's 60 leave room for the card's 5-unit top margin
            // and a gap before the next row.
            var root = new StackLayout
            {
                BackgroundColor = Color.White,
                HeightRequest = 70
            };
            root.Children.Add(card);
            return root;
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page-level entry overrides an
            // application-level one with the same key.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // The ResourceDictionary indexer throws KeyNotFoundException when the application
            // resources lack the key.
            value = Application.Current.Resources[key];
            // An OnPlatform<string> is converted to the current platform's string, so callers that
            // cast the result to string, such as the font lookup, get a plain value.
            return value is OnPlatform<string> font ? (string)font : value;
        }
    }
}
