/*
 * Chooses a logo file from a payment method's system name by plain string equality against the
 * PaymentMethodModel constants.
 */
using System;
using System.Globalization;
using Valdelor.Etailer.Models;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    /// <summary>
    /// The logo beside a payment method; methods without one get no image.
    /// </summary>
    public class PaymentTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null and matches none of the names.
            var systemName = value as string;
            if (systemName == PaymentMethodModel.SodexoCartType)
                return ImageSource.FromFile("sodexo.png");
            if (systemName == PaymentMethodModel.TokenFlexCartTypeSystemName)
                return ImageSource.FromFile("token_flex.png");
            if (systemName == PaymentMethodModel.MasterPassType)
                return ImageSource.FromFile("mp_bmc_hrz_pos.png");
            // A null source leaves the bound image empty, so an unknown method shows no logo.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
