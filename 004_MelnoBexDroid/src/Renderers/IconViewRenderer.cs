/*
 * Renders an IconView as a native ImageView that shows a drawable resource, looked up by name and
 * tinted with the view's Foreground colour. The image is rebuilt on first attach and whenever
 * Source or Foreground changes. Each rebuild ends by telling Forms that the native size changed,
 * so layout measures the view again. A disposed flag stops further rebuilds and makes repeated
 * Dispose calls do nothing.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Valdelor.Etailer.CustomControl;
using MelnoBex.Droid.Renderers;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(IconView), typeof(IconViewRenderer))]

namespace MelnoBex.Droid.Renderers
{
    public class IconViewRenderer : ViewRenderer<IconView, ImageView>
    {
        private bool _isDisposed;

        public IconViewRenderer()
        {
            AutoPackage = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The guard means only the first Dispose call reaches the base class.
            if (_isDisposed)
                return;

            _isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(
            ElementChangedEventArgs<IconView> e)
        {
            base.OnElementChanged(e);

            if (e.OldElement == null)
            {
                // The ImageView is created only for the first element; later element swaps reuse
                // it.
                SetNativeControl(new ImageView(Context));
            }

            UpdateBitmap(e.OldElement);
        }

        protected override void OnElementPropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == IconView.SourceProperty.PropertyName)
            {
                UpdateBitmap();
                return;
            }

            if (e.PropertyName == IconView.ForegroundProperty.PropertyName)
            {
                UpdateBitmap();
                return;
            }
        }

        private void UpdateBitmap(IconView previous = null)
        {
            // An empty or whitespace Source leaves the current image in place.
            if (!_isDisposed && !string.IsNullOrWhiteSpace(Element.Source))
            {
                // Mutate gives this drawable its own state, so the filter below does not tint
                // other users of the same resource.
                var drawable = Resources.GetDrawable(Element.Source)
                    .Mutate();

                // The colour is used to multiply and then to add, with the result clamped. With
                // red, every pixel becomes R 255, G 0 and B 0, so the icon becomes solid red while
                // keeping its own alpha.
                drawable.SetColorFilter(
                    new LightingColorFilter(
                        Element.Foreground.ToAndroid(),
                        Element.Foreground.ToAndroid()));

                // The colour filter does not change alpha, so the Foreground alpha is applied
                // here. For example, a half-transparent colour gives alpha of about 128.
                drawable.Alpha = Element.Foreground.ToAndroid().A;

                Control.SetImageDrawable(drawable);

                ((IVisualElementController)Element).NativeSizeChanged();
            }
        }
    }
}
