/*
 * Renders every SearchBar with the platform search plate behind the query text made transparent,
 * which hides its underline. This is done once, on the first element.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(SearchBar), typeof(BorderlessSearchBarRenderer))]
namespace MelnoBex.Droid.Renderers
{
    public class BorderlessSearchBarRenderer : SearchBarRenderer
    {
        public BorderlessSearchBarRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<SearchBar> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
                // The fully qualified name "android:id/search_plate" lets GetIdentifier find the
                // framework id without separate type and package arguments.
                int resourceId = Resources.GetIdentifier("android:id/search_plate", null, null);
                Control.FindViewById(resourceId).SetBackgroundColor(Android.Graphics.Color.Transparent);
            }

        }
    }
}
