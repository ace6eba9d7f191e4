// Stands in for XFPINView: holds the typed PIN and raises PINEntryCompleted when PINLength characters are in.
using System;
using Xamarin.Forms;
using XFPINView.Helpers;

namespace XFPINView
{
    /// <summary>
    /// This stub has no renderer and draws nothing, unlike XFPINView, which shows one box per PIN
    /// character. The shape, colour and password properties are only stored here.
    /// </summary>
    public class PINView : View
    {
        public static readonly BindableProperty PINLengthProperty = BindableProperty.Create(nameof(PINLength), typeof(int), typeof(PINView), 4);
        public static readonly BindableProperty PINValueProperty = BindableProperty.Create(nameof(PINValue), typeof(string), typeof(PINView), string.Empty, BindingMode.TwoWay, propertyChanged: OnPINValueChanged);
        public static readonly BindableProperty IsPasswordProperty = BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(PINView), true);
        public static readonly BindableProperty BoxShapeProperty = BindableProperty.Create(nameof(BoxShape), typeof(BoxShapeType), typeof(PINView), BoxShapeType.Square);
        public static readonly BindableProperty BoxFocusColorProperty = BindableProperty.Create(nameof(BoxFocusColor), typeof(Color), typeof(PINView), Color.Default);
        public static readonly BindableProperty BoxBackgroundColorProperty = BindableProperty.Create(nameof(BoxBackgroundColor), typeof(Color), typeof(PINView), Color.Default);
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(PINView), Color.Default);
        public int PINLength { get => (int)GetValue(PINLengthProperty); set => SetValue(PINLengthProperty, value); }
        public string PINValue { get => (string)GetValue(PINValueProperty); set => SetValue(PINValueProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public BoxShapeType BoxShape { get => (BoxShapeType)GetValue(BoxShapeProperty); set => SetValue(BoxShapeProperty, value); }
        public Color BoxFocusColor { get => (Color)GetValue(BoxFocusColorProperty); set => SetValue(BoxFocusColorProperty, value); }
        public Color BoxBackgroundColor { get => (Color)GetValue(BoxBackgroundColorProperty); set => SetValue(BoxBackgroundColorProperty, value); }
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }

        public event EventHandler<PINCompletedEventArgs> PINEntryCompleted;

        static void OnPINValueChanged(BindableObject b, object o, object n)
        {
            var v = (PINView)b;
            var pin = (string)n ?? "";
            if (pin.Length > v.PINLength) v.PINValue = pin.Substring(0, v.PINLength);
            else if (pin.Length == v.PINLength) v.PINEntryCompleted?.Invoke(v, new PINCompletedEventArgs());
        }
    }
}

namespace XFPINView.Helpers
{
    public enum BoxShapeType { Square, Circle }

    public class PINCompletedEventArgs : EventArgs { }
}
