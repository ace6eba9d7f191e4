/*
 * Marks the category that matches the id stored on the CategoryHelper singleton.
 */
using System;
using System.Globalization;
using Valdelor.Etailer.Helpers;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// True for the category whose id is CategoryHelper's SelectedParentCategoryId.
    /// </summary>
    public class SelectedIdToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The id is read when the binding converts. A later change to SelectedParentCategoryId
            // is only seen once the bound value is converted again.
            return value is int id && id == CategoryHelper.GetInstance.SelectedParentCategoryId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
