/*
 * Replaces the renderer for every Editor so the native control has no background, margins or
 * padding, leaving spacing to the Forms layout. All of this runs once, when the renderer receives
 * its first element.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using MelnoBex.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(BorderlessEditorRenderer))]
namespace MelnoBex.Droid.Renderers
{
    class BorderlessEditorRenderer : EditorRenderer
    {
        public BorderlessEditorRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                this.Control.SetBackground(null);
                
                // Copying the control's current parameters keeps its width and height while the
                // margins are zeroed. The same object is then set on both the renderer and the
                // native control.
                ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
                layoutParams.SetMargins(0, 0, 0, 0);
                LayoutParameters = layoutParams;
                Control.LayoutParameters = layoutParams;
                Control.SetPadding(0, 0, 0, 0);

                // Clears the padding of the renderer container itself, in addition to the inner
                // control's.
                SetPadding(0,0,0,0);
            }
        }
    }
}
