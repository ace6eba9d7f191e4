/*
 * Maps a card number, as typed or masked, to a colour or an image file for its card brand.
 * GetBrand strips every non-digit character and tests prefixes in a fixed order. Pick turns the
 * brand into the matching property value. Each subclass's Convert hands that value back to the
 * binding. Set the seven properties in XAML; any brand whose property is left unset gets T's
 * default.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Valdelor.Etailer.Converters
{
    public enum CardBrand { NotRecognized, Visa, MasterCard, Amex, Dinners, Discover, JCB }

    /// <summary>
    /// Base of the converters that pick a value by the card number's brand, read from its prefix.
    /// </summary>
    public abstract class CardNumberConverter<T> : IValueConverter
    {
        public T Amex { get; set; }
        public T Dinners { get; set; }
        public T Discover { get; set; }
        public T JCB { get; set; }
        public T MasterCard { get; set; }
        public T NotRecognized { get; set; }
        public T Visa { get; set; }

        public static CardBrand GetBrand(string number)
        {
            // Dashes and spaces from a mask fall away here, so "4111-1111" is read as "41111111".
            string digits = new string((number ?? string.Empty).Where(char.IsDigit).ToArray());
            // Both prefixes are -1 when there are too few digits, and -1 matches no range below. A
            // lone "5" therefore stays NotRecognized, while a lone "4" is still Visa.
            int firstTwoDigits = digits.Length >= 2 ? int.Parse(digits.Substring(0, 2)) : -1;
            int firstFourDigits = digits.Length >= 4 ? int.Parse(digits.Substring(0, 4)) : -1;
            if (digits.StartsWith("4")) return CardBrand.Visa;
            // Example: "2221 00…" gives 22 for the two-digit test and 2221 for the four-digit one,
            // so it falls in the second MasterCard range.
            if ((firstTwoDigits >= 51 && firstTwoDigits <= 55) || (firstFourDigits >= 2221 && firstFourDigits <= 2720)) return CardBrand.MasterCard;
            if (firstTwoDigits == 34 || firstTwoDigits == 37) return CardBrand.Amex;
            if (firstTwoDigits == 36 || firstTwoDigits == 38 || (firstFourDigits >= 3000 && firstFourDigits <= 3059)) return CardBrand.Dinners;
            if (firstTwoDigits == 65 || firstFourDigits == 6011 || (firstFourDigits >= 6440 && firstFourDigits <= 6499)) return CardBrand.Discover;
            if (firstTwoDigits == 35) return CardBrand.JCB;
            return CardBrand.NotRecognized;
        }

        protected T Pick(object value)
        {
            // A null value becomes an empty string, so it is NotRecognized.
            switch (GetBrand(value?.ToString()))
            {
                case CardBrand.Visa: return Visa;
                case CardBrand.MasterCard: return MasterCard;
                case CardBrand.Amex: return Amex;
                case CardBrand.Dinners: return Dinners;
                case CardBrand.Discover: return Discover;
                case CardBrand.JCB: return JCB;
                default: return NotRecognized;
            }
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class CardNumberToColorConverter : CardNumberConverter<Color>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Pick(value);
    }

    public class CardNumberToImageConverter : CardNumberConverter<string>
    {
        /// <summary>
        /// The string property holds the image file name that is loaded for the brand.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ImageSource.FromFile(Pick(value));
    }
}
