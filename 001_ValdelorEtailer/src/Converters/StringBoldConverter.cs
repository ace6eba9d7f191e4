using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// Font family for a line of an address: CustomBold when the text is there, else CustomRegular.
    /// </summary>
    public class StringBoldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = string.IsNullOrEmpty(value?.ToString()) ? "CustomRegular" : "CustomBold";
            object font = null;
            Application.Current?.Resources.TryGetValue(key, out font);
            return font is OnPlatform<string> onPlatform ? (string)onPlatform : font as string;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
