/*
 * Maps a boolean to a text color for one-way bindings: true gives black, and false or null gives
 * light gray. A non-bool value fails the cast, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    public class AvaliableToDarkOrLightColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Color.LightGray;

            if ((bool)value)
                return Color.Black;
            else
                return Color.LightGray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
