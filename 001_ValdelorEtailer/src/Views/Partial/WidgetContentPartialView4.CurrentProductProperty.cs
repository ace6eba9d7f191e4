/*
 * Registers a one-way bindable product property for this StackLayout-based widget view.
 */
using Lottie.Forms;
using MvvmHelpers.Commands;
using Newtonsoft.Json;
using Valdelor.Etailer.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    public partial class WidgetContentPartialView4 : StackLayout
    {
        /// <summary>
        /// Registered as CurrentProduct; the OneWay mode copies values only from source to view.
        /// </summary>
        public static readonly BindableProperty CurrentProductProperty = BindableProperty.Create("CurrentProduct", typeof(ProductModel), typeof(WidgetContentPartialView4), default(ProductModel), BindingMode.OneWay);
    }
}
