/*
 * Shows a product's ribbons as badges in four corner containers of a grid defined in the XAML.
 * Setting CurrentProduct wraps the product in a new CurrentInfos and assigns it to CurrentInfo,
 * which triggers SetRibbons. SetRibbons clears all four corners, groups the ribbons by position
 * and hands each group to ShowRibbonsAt. A ribbon with text becomes a rounded label, and one
 * without text becomes an image. Because each rebuild clears first, setting a value more than once
 * leaves a single set of badges rather than duplicates.
 */
using Valdelor.Etailer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Valdelor.Etailer.Views.Partial
{
    public partial class RibbonView : Grid
    {
        public RibbonView()
        {
            InitializeComponent();
        }

        #region Bindable Properties

        /// <summary>
        /// Read only when images are built, so changing it later leaves existing images at their
        /// old size until the ribbons are rebuilt.
        /// </summary>
        public bool LargeIcon
        {
            get => (bool)GetValue(LargeIconProperty);
            set
            {
                SetValue(LargeIconProperty, value);
                OnPropertyChanged(nameof(LargeIcon));
            }
        }

        public static readonly BindableProperty LargeIconProperty = BindableProperty.Create(nameof(LargeIcon), typeof(bool), typeof(RibbonView), default(bool), BindingMode.TwoWay);

        public CurrentInfos CurrentInfo
        {
            get => (CurrentInfos)GetValue(CurrentInfoProperty);
            set
            {
                // A null value is never stored: the previous CurrentInfo stays in place, and only
                // the corners are emptied.
                if (value != null)
                {
                    SetValue(CurrentInfoProperty, value);
                    OnPropertyChanged(nameof(CurrentInfo));
                    SetRibbons();
                }
                else
                {
                    ClearRibbons();
                }
            }
        }

        /// <summary>
        /// Bindings set the value through SetValue and skip the CLR setter, so this callback is
        /// what redraws the ribbons for bound values.
        /// </summary>
        public static readonly BindableProperty CurrentInfoProperty = BindableProperty.Create(nameof(CurrentInfo), typeof(CurrentInfos), typeof(RibbonView), default(CurrentInfos), BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (RibbonView)bindable;
                if (newValue != null)
                    view.SetRibbons();
                else
                    view.ClearRibbons();
            });

        public ProductModel CurrentProduct
        {
            get => (ProductModel)GetValue(CurrentProductProperty);
            set
            {
                // SetValue raises the callback below, which already assigns a CurrentInfo. The
                // block then builds and assigns another one and calls SetRibbons. The result is
                // the same because each SetRibbons pass clears the corners first.
                if (value != null)
                {
                    SetValue(CurrentProductProperty, value);
                    OnPropertyChanged(nameof(CurrentProduct));

                    var infos = new CurrentInfos();
                    infos.CurrentProduct = CurrentProduct;
                    CurrentInfo = infos;

                    SetRibbons();
                }
                else
                {
                    ClearRibbons();
                }
            }
        }

        /// <summary>
        /// Turns a product set through a binding into a CurrentInfos, so the CurrentInfo path does
        /// the rendering.
        /// </summary>
        public static readonly BindableProperty CurrentProductProperty = BindableProperty.Create(nameof(CurrentProduct), typeof(ProductModel), typeof(RibbonView), default(ProductModel), BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                var view = (RibbonView)bindable;
                if (newValue != null)
                {
                    var infos = new CurrentInfos();
                    infos.CurrentProduct = (ProductModel)newValue;
                    view.CurrentInfo = infos;
                }
                else
                {
                    view.ClearRibbons();
                }
            });
        #endregion

        #region Methods

        private void SetRibbons()
        {
            // Any missing link in CurrentInfo → CurrentProduct → Ribbons, or an empty list, leaves
            // all four corners empty.
            if (this.CurrentInfo != null && this.CurrentInfo.CurrentProduct != null && this.CurrentInfo.CurrentProduct.Ribbons != null)
            {
                if (this.CurrentInfo.CurrentProduct.Ribbons.Count > 0)
                {
                    ClearRibbons();

                    // Positions are compared in lower case, so "Top-Left" and "TOP-LEFT" both land
                    // top-left. Ribbons with an empty position or another value, such as "center",
                    // appear in no corner.
                    var stack_top_left = this.CurrentInfo.CurrentProduct.Ribbons.Where(item => !string.IsNullOrEmpty(item.CategoryPosition) && item.CategoryPosition.ToLowerInvariant().ToString().Equals("top-left")).ToList();
                    var stack_top_right = this.CurrentInfo.CurrentProduct.Ribbons.Where(item => !string.IsNullOrEmpty(item.CategoryPosition) && item.CategoryPosition.ToLowerInvariant().ToString().Equals("top-right")).ToList();

                    var stack_bottom_left = this.CurrentInfo.CurrentProduct.Ribbons.Where(item => !string.IsNullOrEmpty(item.CategoryPosition) && item.CategoryPosition.ToLowerInvariant().ToString().Equals("bottom-left")).ToList();
                    var stack_bottom_right = this.CurrentInfo.CurrentProduct.Ribbons.Where(item => !string.IsNullOrEmpty(item.CategoryPosition) && item.CategoryPosition.ToLowerInvariant().ToString().Equals("bottom-right")).ToList();

                    ShowRibbonsAt(top_left_ribbon_container, stack_top_left);
                    ShowRibbonsAt(top_right_ribbon_container, stack_top_right);

                    ShowRibbonsAt(bottom_left_ribbon_container, stack_bottom_left);
                    ShowRibbonsAt(bottom_right_ribbon_container, stack_bottom_right);
                }
                else
                {
                    ClearRibbons();
                }
            }
            else
            {
                ClearRibbons();
            }
        }

        /// <summary>
        /// A corner with no ribbons is skipped without changing its IsVisible, so a corner shown
        /// earlier stays visible but empty after ClearRibbons.
        /// </summary>
        private void ShowRibbonsAt(StackLayout container, List<Ribbon> ribbons)
        {
            if (ribbons != null && ribbons.Count > 0)
            {
                container.IsVisible = true;

                foreach (var ribbon in ribbons)
                {
                    // Text takes priority: a ribbon with both text and a picture URL is shown only
                    // as the text badge.
                    if (!string.IsNullOrEmpty(ribbon.ProductDetailText))
                    {
                        var frame = new Frame
                        {
                            CornerRadius = 10,
                            HasShadow = false,
                            BackgroundColor = Color.Purple,
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.Start,
                            HeightRequest = 20,
                            Padding = new Thickness(10,0,10,0)
                        };

                        var label = new Label
                        {
                            Text = ribbon.ProductDetailText,
                            VerticalTextAlignment = TextAlignment.Center,
                            HorizontalTextAlignment = TextAlignment.Center,
                            TextColor = Color.White,
                            FontSize = 10
                        };
                        frame.Content = label;

                        container.Children.Add(frame);
                    }
                    else
                    {
                        // For example, LargeIcon true gives a 60×60 image, and false gives 40×40.
                        var image_size = LargeIcon ? 60 : 40;
                        var ribbon_image = new Image
                        {
                            Source = ribbon.ProductDetailPrictureUrl,
                            WidthRequest = image_size,
                            HeightRequest = image_size,
                            BackgroundColor = Color.Transparent
                        };

                        container.Children.Add(ribbon_image);
                    }
                }
            }
        }

        /// <summary>
        /// Removes only the badges. Container visibility set by ShowRibbonsAt is left as it was.
        /// </summary>
        private void ClearRibbons()
        {
            top_left_ribbon_container.Children.Clear();
            top_right_ribbon_container.Children.Clear();
            bottom_left_ribbon_container.Children.Clear();
            bottom_right_ribbon_container.Children.Clear();
        }

        #endregion
    }
}
