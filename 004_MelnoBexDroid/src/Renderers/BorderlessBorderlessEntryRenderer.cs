/*
 * Registers a renderer for every Xamarin.Forms Entry in the app. It removes the native EditText
 * background, and the default underline goes with it.
 */
using Android.Content;
using Android.Graphics.Drawables;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(BorderlessBorderlessEntryRenderer))]
namespace MelnoBex.Droid.Renderers
{
    public class BorderlessBorderlessEntryRenderer : EntryRenderer
    {
        public BorderlessBorderlessEntryRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            // OldElement is null only when the renderer gets its first element, so the background
            // is cleared once per native control and not again on later element swaps.
            if (e.OldElement == null)
            {
                this.Control.SetBackground(null);
            }
        }
    }
}
