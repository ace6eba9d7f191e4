/*
 * Three converters colour items by a selection flag. They share ThemeColor to read colours from
 * the running application's resources. Only a boxed true counts as selected. Each converter swaps
 * between MainColor, TextColorDark or white depending on its role.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// Selected text in the theme's MainColor, unselected in TextColorDark.
    /// </summary>
    public class SelectedToMainColorConverter : IValueConverter
    {
        internal static Color ThemeColor(string key, Color fallback)
        {
            // Falls back when there is no current application, when the key is missing, or when
            // the resource is not a Color object. A hex string stored under the key also yields
            // the fallback.
            return Application.Current != null && Application.Current.Resources.TryGetValue(key, out object color) && color is Color c ? c : fallback;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both branches fall back to black, so selected and unselected look alike when the
            // theme keys are missing.
            return value is bool selected && selected ? ThemeColor("MainColor", Color.Black) : ThemeColor("TextColorDark", Color.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A selected item's background in MainColor, otherwise white.
    /// </summary>
    public class SelectedToMainColorOrWhiteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unselected items always get white, whatever the theme.
            return value is bool selected && selected ? SelectedToMainColorConverter.ThemeColor("MainColor", Color.Black) : Color.White;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The text on top of SelectedToMainColorOrWhiteConverter's background: white when selected.
    /// </summary>
    public class SelectedToWhiteOrMainColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The reverse of SelectedToMainColorOrWhiteConverter, so the text stays readable on
            // top of that background.
            return value is bool selected && selected ? Color.White : SelectedToMainColorConverter.ThemeColor("MainColor", Color.Black);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
