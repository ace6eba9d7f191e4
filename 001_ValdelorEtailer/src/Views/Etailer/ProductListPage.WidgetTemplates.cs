using System;

using Valdelor.Etailer.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Valdelor.Etailer.Models;
using System.Timers;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Animations;
using Lottie.Forms;
using Valdelor.Etailer.Views.Partial;
using System.ComponentModel;
using T = System.Threading.Tasks;
using Valdelor.Etailer.Services;
using Newtonsoft.Json;
using Valdelor.Etailer.Converters;
using Xamarin.Essentials;
using Valdelor.NotificationSDK.Interfaces;
using MvvmHelpers;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.ObjectModel;
using Plugin.Multilingual;
using Plugin.InputKit.Shared.Controls;
using FFImageLoading.Forms;

namespace Valdelor.Etailer.Views.Etailer {
    public partial class ProductListPage : ContentPage {
#if LEFT_OUT // built from the main file
        #region Constructor
        public ProductListPage() {
            InitializeComponent();
        }
        #endregion
#endif

        #region Templates
        // Product card templates, each bound to the product itself
        private DataTemplate WidgetTemplate => new DataTemplate(() => {
            var view = new WidgetContentPartialView();
            // The "." path binds the whole product item, not one of its properties.
            view.SetBinding(WidgetContentPartialView.CurrentProductProperty, ".");
            return view;
        });

        private DataTemplate WidgetTemplate2 => new DataTemplate(() => {
            var view = new WidgetContentPartialView2();
            view.SetBinding(WidgetContentPartialView2.CurrentProductProperty, ".");
            return view;
        });

        private DataTemplate WidgetTemplate3 => new DataTemplate(() => {
            var view = new WidgetContentPartialView3();
            view.SetBinding(WidgetContentPartialView3.CurrentProductProperty, ".");
            return view;
        });

        private DataTemplate WidgetTemplate4 => new DataTemplate(() => {
            var view = new WidgetContentPartialView4();
            view.SetBinding(WidgetContentPartialView4.CurrentProductProperty, ".");
            return view;
        });

        // Category description image template
        private DataTemplate CategoryImageTemplate => new DataTemplate(() => {
            // Tablets stretch the image to fill the cell and may distort it, while phones keep its
            // aspect ratio and may leave bars.
            var image = new CachedImage {
                Aspect = Device.Idiom == TargetIdiom.Tablet ? Aspect.Fill : Aspect.AspectFit,
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                LoadingPlaceholder = "place_holder"
            };
            // The item's Name is used as the image source, so each item must expose Name as a path
            // or URL the loader accepts.
            image.SetBinding(CachedImage.SourceProperty, "Name");
            // Each created image gets its own recognizer, and every one routes to the same
            // handler, with the tapped view as sender.
            var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tap.Tapped += Image_Clicked;
            image.GestureRecognizers.Add(tap);
            return image;
        });
        #endregion

#if LEFT_OUT // built from ProductListPage.CartAndSubCategories
        #region Image clicked
        /// <summary>
        /// Any exception inside is swallowed, so a tap never surfaces an error to the page.
        /// </summary>
        private void Image_Clicked(object sender, EventArgs e) {
            try {
                CachedImage Img = (CachedImage)sender;
            } catch (Exception ex) {
            }
        }
        #endregion
#endif

    }
}
