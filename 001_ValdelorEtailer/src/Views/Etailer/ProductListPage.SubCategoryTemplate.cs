/*
 * Builds, in code, the visual for one entry of a subcategory list: a padded stack layout holding a
 * rounded, shadowed white card, whose grid shows the item's bound Name above a thin bar that
 * appears when the item's IsSelected is true. The font for the label comes from a resource lookup.
 * That lookup searches the entries of parentValues first, then the application's resources, so
 * parentValues should be assigned before LoadDataTemplate runs if element-level resources are
 * meant to win.
 */
using System.Runtime.CompilerServices;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Views.Partial;
using Valdelor.Etailer.Services;
using Valdelor.NotificationSDK.Service;
using ZXing.Mobile;
using Valdelor.Etailer.Helpers;
using System.Net.Http;
using ZXing.Net.Mobile.Forms;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Valdelor.Etailer.Models;
using Scandit.BarcodePicker.Unified.Abstractions;
using Plugin.Multilingual;
using Rg.Plugins.Popup.Services;
using Valdelor.Etailer.Converters;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms.PancakeView;
using System.Web;
using Scandit.BarcodePicker.Unified.Abstractions.Capture;
using XamarinFastEntry.Behaviors;
using Newtonsoft.Json.Linq;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class ProductListPage : ContentPage
    {
        private sealed partial class tw
        {
            /// <summary>
            /// Searched in array order; the first VisualElement whose Resources holds the key
            /// supplies the value, and a null array falls straight through to application
            /// resources.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Bindings here carry no source, so each element binds to whatever BindingContext the
            /// list assigns to the returned root.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var itemLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(3, 5),
                    VerticalOptions = LayoutOptions.Start
                };
                // A dynamic resource, so the background follows later changes to the dictionary
                // entry instead of freezing at creation time.
                itemLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "SubCategoriesListBackgroundColor");

                var card = new Xamarin.Forms.PancakeView.PancakeView
                {
                    Margin = new Thickness(3),
                    Padding = new Thickness(15, 0, 15, 0),
                    BackgroundColor = Color.White,
                    CornerRadius = new CornerRadius(8),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                var shadow = new ShadowMarkupExtension();
                shadow.SetValue(ShadowMarkupExtension.ColorProperty, Color.LightGray);
                // The markup extension is driven by hand: its color is set first, then
                // ProvideValue is called with a null service provider to obtain the DropShadow.
                card.Shadow = ((IMarkupExtension<DropShadow>)shadow).ProvideValue(null);

                var contentGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    WidthRequest = 100
                };

                var nameLabel = new Label
                {
                    FontFamily = (string)FindStaticResource("CustomBold"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HeightRequest = 40,
                    FontSize = 11
                };
                nameLabel.SetDynamicResource(Label.TextColorProperty, "SubCategoriesItemTextColor");
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                contentGrid.Children.Add(nameLabel);

                var selectionBar = new BoxView
                {
                    CornerRadius = new CornerRadius(5),
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 2, 0, 0),
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.Fill
                };
                selectionBar.SetDynamicResource(VisualElement.BackgroundColorProperty, "MainColor");
                // The bar is shown only while the bound item's IsSelected is true, giving the
                // selected subcategory its underline.
                selectionBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected", BindingMode.TwoWay));
                contentGrid.Children.Add(selectionBar);

                card.Content = contentGrid;
                itemLayout.Children.Add(card);
                return itemLayout;
            }

            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue is OnPlatform<string> font ? (string)font : appValue;

                // Reached when neither the parent elements nor the application define the key.
                return null;
            }
        }
    }
}
