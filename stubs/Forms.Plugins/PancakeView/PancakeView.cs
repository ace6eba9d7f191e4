// Stands in for Xamarin.Forms.PancakeView: a ContentView holding corner radius, border and shadow.
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// No corners are clipped and no border or shadow is drawn here; the values are only stored and
    /// passed on for bindings, whereas the library's renderers draw them.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));
        public static readonly BindableProperty BorderProperty = BindableProperty.Create(nameof(Border), typeof(Border), typeof(PancakeView), null, propertyChanged: Inherit);
        public static readonly BindableProperty ShadowProperty = BindableProperty.Create(nameof(Shadow), typeof(DropShadow), typeof(PancakeView), null, propertyChanged: Inherit);
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Border Border { get => (Border)GetValue(BorderProperty); set => SetValue(BorderProperty, value); }
        public DropShadow Shadow { get => (DropShadow)GetValue(ShadowProperty); set => SetValue(ShadowProperty, value); }

        static void Inherit(BindableObject b, object o, object n) { if (n is BindableObject v) SetInheritedBindingContext(v, b.BindingContext); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Inherit(this, null, Border);
            Inherit(this, null, Shadow);
        }
    }

    public class Border : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(Border), Color.Default);
        public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(double), typeof(Border), 1d);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }
        public static implicit operator Border(Color color) => new Border { Color = color };
    }

    /// <summary>
    /// Only Color exists here, while the library's shadow also has offset, blur radius and opacity,
    /// so XAML that sets those fails against this stub.
    /// </summary>
    public class DropShadow : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(DropShadow), Color.Black);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
    }

    // The value made follows the extension's Color and hands its binding context back, so a bound Color keeps working.
    public class BorderMarkupExtension : BindableObject, IMarkupExtension<Border>
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(BorderMarkupExtension), Color.Default);
        public static readonly BindableProperty ThicknessProperty = BindableProperty.Create(nameof(Thickness), typeof(double), typeof(BorderMarkupExtension), 1d);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }

        public Border ProvideValue(System.IServiceProvider serviceProvider)
        {
            var b = new Border { Thickness = Thickness };
            b.SetBinding(Border.ColorProperty, new Binding(nameof(Color), source: this));
            b.BindingContextChanged += (s, e) => BindingContext = b.BindingContext;
            return b;
        }
        object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class ShadowMarkupExtension : BindableObject, IMarkupExtension<DropShadow>
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(ShadowMarkupExtension), Color.Black);
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public DropShadow ProvideValue(System.IServiceProvider serviceProvider) => new DropShadow { Color = Color };
        object IMarkupExtension.ProvideValue(System.IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
