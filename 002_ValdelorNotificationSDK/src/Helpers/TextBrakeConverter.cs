/*
 * XAML value converter that turns the two characters backslash and n in a string into the platform
 * newline; non-strings give null, and ConvertBack throws, so only one-way bindings work.
 */
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.NotificationSDK.Helpers
{
    public class TextBrakeConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string)?.Replace("\\n", System.Environment.NewLine);
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }

}
