/*
 * Registers the bindable CurrentProduct property on the widget view and defines CurrentInfos, a
 * plain holder grouping a product, its amount, two Lottie animation views, a grid and a countdown
 * timer.
 */
using System.Runtime.CompilerServices;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views;
using Valdelor.Etailer.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    public partial class WidgetContentPartialView2 : StackLayout
    {
        /// <summary>
        /// Two-way by default, so changes made on the view side flow back to the bound source; the
        /// value starts as null.
        /// </summary>
        public static readonly BindableProperty CurrentProductProperty =
            BindableProperty.Create(
                propertyName: nameof(CurrentProduct),
                returnType: typeof(ProductModel),
                declaringType: typeof(WidgetContentPartialView2),
                defaultValue: default(ProductModel),
                defaultBindingMode: BindingMode.TwoWay);
    }

    public class CurrentInfos
    {
        /// <summary>
        /// Starts at -1 rather than 0, so it differs from a zero CurrentAmount.
        /// </summary>
        public float LastKnownAmount = -1f;

        public ProductModel CurrentProduct { get; set; }

        public float CurrentAmount { get; set; }

        public Lottie.Forms.AnimationView SuccessAnimationView { get; set; }

        public Lottie.Forms.AnimationView LoadingAnimationView { get; set; }

        public Grid AnimatedGrid { get; set; }

        public Helpers.CountDownTimer Timer { get; set; }
    }
}
