/*
 * Renders every Xamarin.Forms Button with all-caps turned off, so labels keep the case they were
 * written in instead of Android's default uppercase style.
 */
using Android.Content;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Button), typeof(CustomButtonRenderer))]
namespace MelnoBex.Droid.Renderers
{
    class CustomButtonRenderer : ButtonRenderer
    {
        public CustomButtonRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            // This runs on every element change, with no first-element check.
            Control.SetAllCaps(false);
        }
    }
}
