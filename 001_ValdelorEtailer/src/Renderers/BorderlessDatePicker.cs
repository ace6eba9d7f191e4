using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Valdelor.Etailer.Renderers
{
    /// <summary>
    /// A DatePicker whose NullableDate stays null until a date is chosen; setting it to null
    /// clears the choice (iOS's done button, titled "Clear", does that).
    /// </summary>
    public class BorderlessDatePicker : DatePicker
    {
        public static readonly BindableProperty NullableDateProperty = BindableProperty.Create(nameof(NullableDate), typeof(DateTime?), typeof(BorderlessDatePicker), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => { if (n != null) ((BorderlessDatePicker)b).Date = (DateTime)n; });
        public static readonly BindableProperty iOSDoneButtonTextProperty = BindableProperty.Create("DoneButtonText", typeof(string), typeof(BorderlessDatePicker), null);
        public static readonly BindableProperty iOSDoneButtonTextColorProperty = BindableProperty.Create("iOSDoneButtonTextColor", typeof(Color), typeof(BorderlessDatePicker), default(Color));

        public DateTime? NullableDate
        {
            get => (DateTime?)GetValue(NullableDateProperty);
            set => SetValue(NullableDateProperty, value);
        }
        public string iOSDoneButtonText
        {
            get => GetValue(iOSDoneButtonTextProperty) as string;
            set => SetValue(iOSDoneButtonTextProperty, value);
        }
        public Color iOSDoneButtonTextColor
        {
            get => (Color)GetValue(iOSDoneButtonTextColorProperty);
            set => SetValue(iOSDoneButtonTextColorProperty, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A changed date, or closing the picker on the preset date, counts as a choice.
            if (propertyName == DateProperty.PropertyName || (propertyName == IsFocusedProperty.PropertyName && !IsFocused))
                NullableDate = Date;
        }
    }
}
