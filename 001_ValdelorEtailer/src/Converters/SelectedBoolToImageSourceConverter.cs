/*
 * Turns a selection flag into the checked or unchecked image. Only a boxed true gives
 * "checked.png"; false, null or any non-bool shows unchecked.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    public class SelectedBoolToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile(value is bool selected && selected ? "checked.png" : "unchecked.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
