/*
 * Makes every Shell in the app use this renderer, which swaps in two custom parts. One is an item
 * renderer that reacts to tab selection and reselection. The other is a bottom-bar appearance
 * tracker that draws cart badges and shrinks tab titles when there are more than four tabs.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Google.Android.Material.BottomNavigation;
using Valdelor.Etailer.CustomControl;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Shell), typeof(BottomMenuShellRenderer))]
namespace MelnoBex.Droid.Renderers
{
    public class BottomMenuShellRenderer : ShellRenderer
    {
        public BottomMenuShellRenderer(Context context)
            : base(context)
        {
        }

        protected override IShellItemRenderer CreateShellItemRenderer(ShellItem shellItem)
        {
            // The shellItem argument is not passed on; the item renderer receives only this
            // renderer as its shell context.
            return new BottomMenuShellItemRenderer(this);

        }

        protected override IShellBottomNavViewAppearanceTracker CreateBottomNavViewAppearanceTracker(ShellItem shellItem)
        {
            return new CustomShellBottomAppearance(this, shellItem);
        }
    }
}
