using System;
using System.Globalization;
using Xamarin.Forms;
using static Valdelor.Etailer.Services.Constants;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// Tells an entry or picker layout whether it is the theme's type: parameter "O" asks for the
    /// outlined layout, "V" for the vertical one.
    /// </summary>
    public class CustomEntryConverter : IValueConverter
    {
        public EntryTypeEnum TypeEnumValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (parameter as string) == "O" ? TypeEnumValue == EntryTypeEnum.OutLined : TypeEnumValue == EntryTypeEnum.Vertical;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
