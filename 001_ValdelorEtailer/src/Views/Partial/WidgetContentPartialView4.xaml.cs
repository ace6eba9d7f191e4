/*
 * Wires a product widget's buttons, binding changes and a countdown timer to the shared
 * WCPartialViewHelper singleton. Each handler first calls FillCurrentInfos so that one
 * CurrentInfos object holds the current product, amount, animation views and timer, then passes it
 * to the helper. The helper's countdown start and stop events add and remove a tab bar handler,
 * which copies the last known amount back to the product and stops the timer.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.NotificationSDK;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetContentPartialView4 : StackLayout
    {
        CountDownTimer timer;
        CurrentInfos currentInfos;
        /// <summary>
        /// Creates the shared state once and afterwards refreshes it in place, so the helper and
        /// the ribbon keep the same reference. For example, a product with Quantity 3 gives
        /// CurrentAmount 3, while Quantity 0 gives 1.
        /// </summary>
        private void FillCurrentInfos()
        {
            if (currentInfos == null)
            {
                currentInfos = new CurrentInfos()
                {
                    CurrentProduct = CurrentProduct,
                    CurrentAmount = 1.0f,
                    SuccessAnimationView = SuccessAnimationView,
                    LoadingAnimationView = LoadingAnimationView,
                    AnimatedGrid = grdAnimation,
                    Timer = timer
                };
            }
            else
            {
                // A null product leaves the previous product and amount untouched.
                if (CurrentProduct != null)
                {
                    currentInfos.CurrentProduct = CurrentProduct;

                    if (currentInfos.CurrentProduct.Quantity != 0)
                        currentInfos.CurrentAmount = CurrentProduct.Quantity;
                    else
                        currentInfos.CurrentAmount = 1;

                }
                currentInfos.SuccessAnimationView = SuccessAnimationView;
                currentInfos.LoadingAnimationView = LoadingAnimationView;
                currentInfos.AnimatedGrid = grdAnimation;
                currentInfos.Timer = timer;
            }
            RibbonViewContainer.CurrentInfo = currentInfos;
        }
        public WidgetContentPartialView4()
        {
            InitializeComponent();

            this.BindingContext = this.CurrentProduct;
            this.BindingContextChanged += BindingContext_Changed;

            FillCurrentInfos();
            // The timer is built after the first FillCurrentInfos, so currentInfos.Timer stays
            // null until the next refresh. It ticks every 5 ms and hands the helper the current
            // shared state.
            timer = new CountDownTimer(TimeSpan.FromMilliseconds(5),
                   () => WCPartialViewHelper.GetInstance.OnCountDown(currentInfos));

            WCPartialViewHelper.GetInstance.CountDownStarted += OnCountDownStart;
            WCPartialViewHelper.GetInstance.CountDownStopped += OnCountDownStopped;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Tells the helper whether this view is attached, passing the handlers that start and
            // stop tab bar tracking.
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

        public void OnTabBarItemChanged(object sender, TabBarEventArgs e)
        {
            // When the user switches tabs, the last known amount is saved into FastQuantity before
            // the timer stops.
            if (currentInfos != null && currentInfos.CurrentProduct != null)
                currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
            timer.Stop();
        }
      
        public ProductModel CurrentProduct
        {
            get
            {
                return (ProductModel)GetValue(CurrentProductProperty);
            }
            set
            {
                // Null assignments are ignored, so the property keeps its previous product.
                if (value != null)
                {
                    SetValue(CurrentProductProperty, value);
                    OnPropertyChanged("CurrentProduct");
                }
            }
        }

        private void BindingContext_Changed(object sender, EventArgs e)
        {
            FillCurrentInfos();
            WCPartialViewHelper.GetInstance.BindingContext_Changed(currentInfos);
        }
        /// <summary>
        /// Each button handler refreshes the shared state first so the helper acts on the latest
        /// product and views.
        /// </summary>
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
