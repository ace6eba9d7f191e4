/*
 * A view that holds two bindable values, a foreground color and a string source, and has no layout
 * or drawing of its own. The values take effect only where other code reads them.
 */
using Xamarin.Forms;

namespace Valdelor.Etailer.CustomControl
{
    public class IconView : View
    {
        public static readonly BindableProperty ForegroundProperty =
            BindableProperty.Create(nameof(Foreground), typeof(Color), typeof(IconView), default(Color));

        public Color Foreground
        {
            get { return (Color)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(IconView), null);

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
