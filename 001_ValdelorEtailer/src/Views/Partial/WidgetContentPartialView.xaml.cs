/*
 * Displays a product widget whose basket, increase and decrease buttons hand their work to the
 * shared WCPartialViewHelper singleton. Each button or binding-context event first refreshes one
 * CurrentInfos object (product, amount, animation views, timer) through FillCurrentInfos,
 * publishes it to RibbonViewContainer, then passes it to the helper. A CountDownTimer sends that
 * same object to the helper's OnCountDown. While the helper reports a running countdown, the view
 * listens for tab bar changes; on a change it saves the last known amount as the product's
 * FastQuantity and stops the timer.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetContentPartialView : StackLayout
    {
        #region New Fields & Methods For Fast Add

        private Helpers.CountDownTimer timer;
        private CurrentInfos currentInfos;

        /// <summary>
        /// The object is created once and then updated in place, so the helper and
        /// RibbonViewContainer keep working on the same instance.
        /// </summary>
        private void FillCurrentInfos()
        {
            if (currentInfos == null)
            {
                currentInfos = new CurrentInfos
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
                // A null CurrentProduct leaves the previous product and amount unchanged. Only the
                // view references are refreshed.
                if (CurrentProduct != null)
                {
                    //This current product is used by tabbar manager during fast add process
                    currentInfos.CurrentProduct = CurrentProduct;

                    // A quantity of 0 becomes an amount of 1, so the first tap on an empty product
                    // starts from one item.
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

        #endregion New Fields & Methods For Fast Add

        public WidgetContentPartialView()
        {
            InitializeComponent();
            // This runs before any value has been bound, so the binding context starts as whatever
            // CurrentProduct holds by default.
            BindingContext = CurrentProduct;
            BindingContextChanged += BindingContext_Changed;

            // It Is Fired First Time During Intialization To Full Curreny Infos Changeable Object
            FillCurrentInfos();

            //New Object Added To CurrentInfos To Schedule Fast Add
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
            // The first argument is true while the view is attached and false once it is removed.
            WCPartialViewHelper.GetInstance.FollowCountDown(Parent != null, OnCountDownStart, OnCountDownStopped);
        }

        private void OnCountDownStopped(object sender, EventArgs e) => DependencyService.Get<ITabBarManager>().OnTabBarItemChanged -= OnTabBarItemChanged;

        /// <summary>
        /// The start handler adds a tab bar subscription and the stop handler removes it, so the
        /// two must be paired.
        /// </summary>
        private void OnCountDownStart(object sender, EventArgs e) => DependencyService.Get<ITabBarManager>().OnTabBarItemChanged += OnTabBarItemChanged;
        
        public void OnTabBarItemChanged(object sender, TabBarEventArgs e)
        {
            if (currentInfos != null && currentInfos.CurrentProduct != null)
            {
                //ürünün sepete eklenmeye hazır olan ürün miktarı, sayı arttırırken ara kalkmaya çalışırsa ve
                //ve 1 ürün alınmak istenirse oluşacak bug'u engelliyor.
                currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
            }

            // The timer is stopped after the saved amount is restored, so no later tick acts on a
            // countdown the tab switch abandoned.
            timer.Stop();
        }

        public ProductModel CurrentProduct
        {
            get { return (ProductModel)GetValue(CurrentProductProperty); }
            set
            {
                // Null values are ignored, so the property can never be cleared back to null.
                if (value != null)
                {
                    SetValue(CurrentProductProperty, value);
                    OnPropertyChanged("CurrentProduct");
                }
            }
        }

        /// <summary>
        /// Widget üzerinde binding context değiştiğinde fast add için create edilen
        /// timer eğer aktif haldeyse sıfırlamak için tercih edilen metot.
        /// </summary>
        private void BindingContext_Changed(object sender, EventArgs e)
        {
            FillCurrentInfos();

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
