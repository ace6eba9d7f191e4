/*
 * Renders every Xamarin.Forms Picker with the native control's background removed, which also
 * removes the default underline. The change is made once, when the renderer receives its first
 * element.
 */
using Android.Content;
using Android.Graphics.Drawables;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Picker), typeof(BorderlessPickerAndroid))]
namespace MelnoBex.Droid.Renderers
{
    public class BorderlessPickerAndroid : PickerRenderer
    {
        public BorderlessPickerAndroid(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                this.Control.SetBackground(null);
            }
        }
    }
}
