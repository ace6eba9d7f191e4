/*
 * Keeps one CurrentInfos object in step with the bound product, its amount, the animation views
 * and a countdown timer, and shares it with RibbonViewContainer and the WCPartialViewHelper
 * singleton. Binding changes, button clicks and timer ticks each refresh or pass that object to
 * the helper, which does the actual work. The helper's countdown start and stop events attach and
 * detach a tab bar listener that saves the last known amount and halts the timer.
 */
using Newtonsoft.Json;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetContentPartialView2 : StackLayout
    {
        private CountDownTimer timer;

        private CurrentInfos currentInfos;

        /// <summary>
        /// Creates the shared object on first call and afterwards only overwrites its fields, so
        /// the helper and the ribbon keep one reference.
        /// </summary>
        private void FillCurrentInfos()
        {
            if (currentInfos == null)
            {
                currentInfos = new CurrentInfos()
                {
                    CurrentProduct = CurrentProduct,
                    CurrentAmount = 1,
                    SuccessAnimationView = SuccessAnimationView,
                    LoadingAnimationView = LoadingAnimationView,
                    AnimatedGrid = grdAnimation,
                    Timer = timer
                };
            }
            else
            {
                if (CurrentProduct != null)
                {
                    currentInfos.CurrentProduct = CurrentProduct;
                    // Quantity 3 gives amount 3; Quantity 0 falls back to 1. On first creation the
                    // amount is always 1, whatever Quantity holds.
                    if (currentInfos.CurrentProduct.Quantity != 0)
                    {
                        currentInfos.CurrentAmount = CurrentProduct.Quantity;
                    }
                    else
                    {
                        currentInfos.CurrentAmount = 1;
                    }
                }
                currentInfos.SuccessAnimationView = SuccessAnimationView;
                currentInfos.LoadingAnimationView = LoadingAnimationView;
                currentInfos.AnimatedGrid = grdAnimation;
                currentInfos.Timer = timer;
            }
            RibbonViewContainer.CurrentInfo = currentInfos;
        }

        public WidgetContentPartialView2()
        {
            InitializeComponent();

            // The handler is attached only after this, so this assignment does not run
            // BindingContext_Changed.
            BindingContext = CurrentProduct;

            BindingContextChanged += BindingContext_Changed;

            // The timer is not created yet, so Timer stays null here until the next
            // FillCurrentInfos call copies it in.
            FillCurrentInfos();

            // Fires every 5 milliseconds and lets the helper advance the countdown on the shared
            // object.
            timer = new CountDownTimer(TimeSpan.FromMilliseconds(5), () =>
            {
                WCPartialViewHelper.GetInstance.OnCountDown(currentInfos);
            }
            );

            WCPartialViewHelper.GetInstance.CountDownStarted += OnCountDownStart;
            WCPartialViewHelper.GetInstance.CountDownStopped += OnCountDownStopped;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Tells the helper whether the view is attached to a parent, along with the handlers
            // for countdown start and stop.
            WCPartialViewHelper.GetInstance.FollowCountDown(Parent != null, OnCountDownStart, OnCountDownStopped);
        }

        private void OnCountDownStopped(object sender, EventArgs e)
        {
            DependencyService.Get<ITabBarManager>().OnTabBarItemChanged -= OnTabBarItemChanged;
        }

        private void OnCountDownStart(object sender, EventArgs e)
        {
            DependencyService.Get<ITabBarManager>().OnTabBarItemChanged += OnTabBarItemChanged;
        }

        /// <summary>
        /// Leaving the tab writes the last known amount back as FastQuantity before the countdown
        /// timer stops.
        /// </summary>
        public void OnTabBarItemChanged(object sender, TabBarEventArgs e)
        {
            if (currentInfos != null && currentInfos.CurrentProduct != null)
            {
                currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
            }

            timer.Stop();
        }

        private void BindingContext_Changed(object sender, EventArgs e)
        {
            FillCurrentInfos();
            WCPartialViewHelper.GetInstance.BindingContext_Changed(currentInfos);
        }

        public ProductModel CurrentProduct
        {
            get { return (ProductModel)GetValue(CurrentProductProperty); }
            set
            {
                // A null value is ignored, so the setter never clears the bound product.
                if (value == null)
                    return;

                SetValue(CurrentProductProperty, value);
                OnPropertyChanged(nameof(CurrentProduct));
            }
        }

        private async void AddBasketButton_Clicked(object sender, EventArgs e)
        {
            // Each click refreshes the shared object first, so the helper sees the current product
            // and timer.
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
