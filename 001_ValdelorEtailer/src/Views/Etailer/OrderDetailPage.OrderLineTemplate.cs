/*
 * Builds, in code, the visual tree for one order line: a white card with a light-gray shadow that
 * holds a grid with the product image, name, price and quantity row, and a note. Each control gets
 * its data through a binding path, so the values come from whatever binding context the returned
 * view later receives. Fonts and most text colors are looked up as dynamic resources, so they
 * follow changes to the resource dictionaries. The method returns the outer layout typed as
 * object.
 */
using Valdelor.Etailer.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class OrderDetailPage : ContentPage
    {
        private object LoadDataTemplate()
        {
            // The shadow comes from the markup extension used in code. Its color is set through
            // the extension's bindable property before the shadow value is produced.
            var shadow = new ShadowMarkupExtension();
            shadow.SetValue(ShadowMarkupExtension.ColorProperty, Color.LightGray);

            var card = new PancakeView
            {
                Margin = new Thickness(5d),
                Padding = new Thickness(10d),
                BackgroundColor = Color.White,
                ClassId = "UnregistredUser"
            };
            // The cast picks the typed `ProvideValue` and passes no service provider. The
            // resulting shadow is then applied to the card.
            card.SetValue(PancakeView.ShadowProperty, ((IMarkupExtension<DropShadow>)shadow).ProvideValue(null));

            var grid = new Grid
            {
                HeightRequest = 75d,
                Margin = new Thickness(0d, 2d, 0d, 2d),
                BackgroundColor = Color.White
            };
            // The two star rows split whatever height the auto row leaves, 50:50. With the 75-unit
            // height request and a note needing 15, each star row gets 30.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The image column takes a fifth of the width and the text column four fifths. For
            // example, 60 and 240 of a 300-unit card.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });

            var productImage = new Image
            {
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            Grid.SetRow(productImage, 0);
            Grid.SetColumn(productImage, 0);
            // The image spans all three rows, so it fills the whole left column while the text
            // stacks on the right.
            Grid.SetRowSpan(productImage, 3);
            productImage.SetBinding(Image.SourceProperty, "ImageURL");
            grid.Children.Add(productImage);

            var productNameLabel = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(productNameLabel, 0);
            Grid.SetColumn(productNameLabel, 1);
            productNameLabel.SetBinding(Label.TextProperty, "ProductName");
            productNameLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            productNameLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            grid.Children.Add(productNameLabel);

            // The nested grid sits in the middle row of the text column. It splits that row
            // 50:25:25: the price takes half, and the caption and quantity a quarter each.
            var detailGrid = new Grid();
            Grid.SetRow(detailGrid, 1);
            Grid.SetColumn(detailGrid, 1);
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });
            detailGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });

            var priceLabel = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(priceLabel, 0);
            priceLabel.SetBinding(Label.TextProperty, "FormatedPrice");
            priceLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            priceLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            detailGrid.Children.Add(priceLabel);

            var quantityCaptionLabel = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(quantityCaptionLabel, 1);
            // The caption is translated once, here, rather than bound. Its text stays as resolved
            // when the template was built.
            quantityCaptionLabel.Text = (string)new TranslateExtension { Text = "Quantity" }.ProvideValue(null);
            quantityCaptionLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            quantityCaptionLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            detailGrid.Children.Add(quantityCaptionLabel);

            var quantityLabel = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(quantityLabel, 2);
            quantityLabel.SetBinding(Label.TextProperty, "FormatedQuantity");
            quantityLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            quantityLabel.SetDynamicResource(Label.TextColorProperty, "TextColorDark");
            detailGrid.Children.Add(quantityLabel);

            grid.Children.Add(detailGrid);

            // The note uses a fixed red color instead of a dynamic resource and wraps to at most
            // three lines. Because it sits in the auto row while the grid keeps its height
            // request, a taller note shrinks the two star rows above it.
            var noteLabel = new Label
            {
                FontSize = 12,
                TextColor = Color.Red,
                MaxLines = 3,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(noteLabel, 2);
            Grid.SetColumn(noteLabel, 1);
            noteLabel.SetBinding(Label.TextProperty, "OBProductNote");
            noteLabel.SetDynamicResource(Label.FontFamilyProperty, "CustomSemiBold");
            grid.Children.Add(noteLabel);

            card.Content = grid;

            // The shadowed card is wrapped in a white stack layout, and that layout is what the
            // method returns.
            var root = new StackLayout { BackgroundColor = Color.White };
            root.Children.Add(card);
            return root;
        }
    }
}
