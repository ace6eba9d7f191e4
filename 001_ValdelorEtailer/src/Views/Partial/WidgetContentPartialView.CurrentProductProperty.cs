/*
 * Registers CurrentProduct, a ProductModel bindable property on this StackLayout view, with null
 * as its default.
 */
using Valdelor.Etailer.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    public partial class WidgetContentPartialView : StackLayout
    {
        /// <summary>
        /// Because the default mode is TwoWay, bindings that set no mode also write changes from
        /// the view back to their source.
        /// </summary>
        public static readonly BindableProperty CurrentProductProperty =
            BindableProperty.Create("CurrentProduct", typeof(ProductModel), typeof(WidgetContentPartialView), null, BindingMode.TwoWay);
    }
}
