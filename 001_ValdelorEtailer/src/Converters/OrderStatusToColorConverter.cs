/*
 * Gives an order's status id a colour for the order list; any id outside the four known ones is
 * gray.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// Order status ids: 10 pending, 20 processing, 30 complete, 40 cancelled.
    /// </summary>
    public class OrderStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a boxed int, such as null, a long or a string, is treated as 0
            // and falls through to gray.
            switch (value is int status ? status : 0)
            {
                case 10: return Color.Orange;
                case 20: return Color.DodgerBlue;
                case 30: return Color.Green;
                case 40: return Color.Red;
                default: return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
