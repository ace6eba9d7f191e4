using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// Each month's group header has its own colour, so month changes stand out in the order list.
    /// </summary>
    public class MonthToColorConverter : IValueConverter
    {
        private static readonly string[] MonthColors = { "#3F51B5", "#009688", "#8BC34A", "#4CAF50", "#CDDC39", "#FF9800",
            "#F44336", "#E91E63", "#795548", "#FF5722", "#607D8B", "#673AB7" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int month && month >= 1 && month <= 12 ? Color.FromHex(MonthColors[month - 1]) : Color.Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
