/*
 * A Frame that serves as a badge, wrapping one white centred Label. Each bindable property's
 * propertyChanged callback copies the new value straight onto the frame or the label. Callbacks
 * run only when a value changes, so the constructor applies the defaults itself.
 */
using Xamarin.Forms;

namespace Valdelor.Etailer.Views.Partial
{
    /// <summary>
    /// A round coloured marker with an optional text, laid over the corner of another view; hidden
    /// until BadgeVisible is set.
    /// </summary>
    public class BadgeView : Frame
    {
        /// <summary>
        /// Writes straight through to the label; a null text leaves an empty badge that still shows
        /// while BadgeVisible is true.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(BadgeView), null,
            propertyChanged: (b, o, n) => ((BadgeView)b).label.Text = (string)n);
        public static readonly BindableProperty BadgeColorProperty = BindableProperty.Create(nameof(BadgeColor), typeof(Color), typeof(BadgeView), Color.Red,
            propertyChanged: (b, o, n) => ((BadgeView)b).BackgroundColor = (Color)n);
        public static readonly BindableProperty BadgeTextVisibleProperty = BindableProperty.Create(nameof(BadgeTextVisible), typeof(bool), typeof(BadgeView), true,
            propertyChanged: (b, o, n) => ((BadgeView)b).label.IsVisible = (bool)n);
        /// <summary>
        /// Kept as a double but cast to float, because Frame.CornerRadius is a float; the default
        /// of 10 rounds a 20×20 badge into a circle.
        /// </summary>
        public static readonly BindableProperty BadgeRadiusProperty = BindableProperty.Create(nameof(BadgeRadius), typeof(double), typeof(BadgeView), 10d,
            propertyChanged: (b, o, n) => ((BadgeView)b).CornerRadius = (float)(double)n);
        public static readonly BindableProperty BadgeVisibleProperty = BindableProperty.Create(nameof(BadgeVisible), typeof(bool), typeof(BadgeView), false,
            propertyChanged: (b, o, n) => ((BadgeView)b).IsVisible = (bool)n);

        /// <summary>
        /// Built in the field initializer, before the constructor runs, so every callback above can
        /// reach it.
        /// </summary>
        private readonly Label label = new Label { TextColor = Color.White, FontSize = 10, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public BadgeView()
        {
            Padding = 0;
            HasShadow = false;
            // The default values (red, radius 10, hidden) never trigger their callbacks, so they
            // are copied over here by hand.
            BackgroundColor = BadgeColor;
            CornerRadius = (float)BadgeRadius;
            IsVisible = BadgeVisible;
            Content = label;
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color BadgeColor { get => (Color)GetValue(BadgeColorProperty); set => SetValue(BadgeColorProperty, value); }
        public bool BadgeTextVisible { get => (bool)GetValue(BadgeTextVisibleProperty); set => SetValue(BadgeTextVisibleProperty, value); }
        public double BadgeRadius { get => (double)GetValue(BadgeRadiusProperty); set => SetValue(BadgeRadiusProperty, value); }
        public bool BadgeVisible { get => (bool)GetValue(BadgeVisibleProperty); set => SetValue(BadgeVisibleProperty, value); }
    }
}
