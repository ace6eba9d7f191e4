/*
 * Shows one product with quantity buttons and an add-to-basket button, and hands all of that logic
 * to the shared WCPartialViewHelper singleton. Every handler first refreshes one CurrentInfos
 * object with the current product, animation views and timer, then passes it to the helper. A 5 ms
 * countdown timer calls the helper's OnCountDown on each tick. The helper's start and stop events
 * add and remove a tab bar listener, and a tab change writes back the last known amount and stops
 * the timer.
 */
using Lottie.Forms;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetContentPartialView3 : StackLayout
    {
        Helpers.CountDownTimer timer;
        CurrentInfos currentInfos;

        /// <summary>
        /// The first call builds the object with amount 1. Later calls copy a non-null product and
        /// use its Quantity as the amount, falling back to 1 when Quantity is 0. A null product
        /// keeps the previous one.
        /// </summary>
        private void FillCurrentInfos()
        {
            if (currentInfos == null)
            {
                currentInfos = new CurrentInfos
                {
                    CurrentProduct = CurrentProduct,
                    CurrentAmount = 1,
                    SuccessAnimationView = this.SuccessAnimationView,
                    LoadingAnimationView = this.LoadingAnimationView,
                    AnimatedGrid = this.grdAnimation,
                    Timer = this.timer
                };
            }
            else
            {
                if (this.CurrentProduct != null)
                {
                    currentInfos.CurrentProduct = this.CurrentProduct;

                    if (currentInfos.CurrentProduct.Quantity != 0)
                    {
                        currentInfos.CurrentAmount = this.CurrentProduct.Quantity;
                    }
                    else
                    {
                        currentInfos.CurrentAmount = 1;
                    }
                }
                currentInfos.SuccessAnimationView = this.SuccessAnimationView;
                currentInfos.LoadingAnimationView = this.LoadingAnimationView;
                currentInfos.AnimatedGrid = this.grdAnimation;
                // This is reassigned on every call because the constructor's first fill runs
                // before timer is created, which leaves Timer null until the next refresh.
                currentInfos.Timer = this.timer;
            }
        }
        public WidgetContentPartialView3()
        {
            InitializeComponent();

            this.BindingContext = this.CurrentProduct;
            this.BindingContextChanged += BindingContext_Changed;

            // Runs before the timer exists, so currentInfos starts with a null Timer.
            FillCurrentInfos();

            // Each tick passes the same shared currentInfos instance, so the helper sees whatever
            // the last refresh stored.
            timer = new Helpers.CountDownTimer(TimeSpan.FromMilliseconds(5), () =>
            {
                WCPartialViewHelper.GetInstance.OnCountDown(currentInfos);
            });

            WCPartialViewHelper.GetInstance.CountDownStarted += OnCountDownStart;

            WCPartialViewHelper.GetInstance.CountDownStopped += OnCountDownStopped;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Passes true when the view gains a parent and false when it loses one, along with the
            // same start and stop handlers.
            WCPartialViewHelper.GetInstance.FollowCountDown(Parent != null, OnCountDownStart, OnCountDownStopped);
        }

        private void OnCountDownStopped(object sender, EventArgs e)
        {
            var tabbar = DependencyService.Get<ITabBarManager>();
            tabbar.OnTabBarItemChanged -= OnTabBarItemChanged;
        }

        private void OnCountDownStart(object sender, EventArgs e)
        {
            var tabbar = DependencyService.Get<ITabBarManager>();
            tabbar.OnTabBarItemChanged += OnTabBarItemChanged;
        }

        public void OnTabBarItemChanged(object sender, Interfaces.TabBarEventArgs e)
        {
            if (currentInfos != null && currentInfos.CurrentProduct != null)
            {
                // Stores the last amount shown on the product before the countdown is cut short.
                currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
            }

            timer.Stop();
        }

        public ProductModel CurrentProduct
        {
            get => (ProductModel)GetValue(CurrentProductProperty);
            set
            {
                // Null assignments are ignored, so the last non-null product stays bound.
                if (value != null)
                {
                    SetValue(CurrentProductProperty, value);
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// No change callback is set, so a new product reaches currentInfos only at the next
        /// handler's FillCurrentInfos call.
        /// </summary>
        public static readonly BindableProperty CurrentProductProperty =
            BindableProperty.Create(
                "CurrentProduct",
                returnType: typeof(ProductModel),
                declaringType: typeof(WidgetContentPartialView3), propertyChanged: null);

        private void BindingContext_Changed(object sender, EventArgs e)
        {
            FillCurrentInfos();

            // The info is refreshed first, so the helper works with the newly bound product's
            // quantity.
            WCPartialViewHelper.GetInstance.BindingContext_Changed(currentInfos);
        }

        private async void AddBasketButton_Clicked(object sender, EventArgs e)
        {
            FillCurrentInfos();

            WCPartialViewHelper.GetInstance.AddBasketButton_Clicked(currentInfos);
        }

        private void DecreaseButtonClicked(object sender, EventArgs e)
        {
            FillCurrentInfos();

            WCPartialViewHelper.GetInstance.DecreaseButtonClicked(currentInfos);
        }

        private async void IncreaseButtonClicked(object sender, EventArgs e)
        {
            FillCurrentInfos();

            WCPartialViewHelper.GetInstance.IncreaseButtonClicked(currentInfos);
        }
    }
}
