using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// True when the text has something in it, so views bound to it show only then.
    /// </summary>
    public class StringNullOrEmptyBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty(value?.ToString());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
