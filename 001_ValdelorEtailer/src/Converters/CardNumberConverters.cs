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
            string digits = new string((number ?? string.Empty).Where(char.IsDigit).ToArray());
            int two = digits.Length >= 2 ? int.Parse(digits.Substring(0, 2)) : -1;
            int four = digits.Length >= 4 ? int.Parse(digits.Substring(0, 4)) : -1;
            if (digits.StartsWith("4")) return CardBrand.Visa;
            if ((two >= 51 && two <= 55) || (four >= 2221 && four <= 2720)) return CardBrand.MasterCard;
            if (two == 34 || two == 37) return CardBrand.Amex;
            if (two == 36 || two == 38 || (four >= 3000 && four <= 3059)) return CardBrand.Dinners;
            if (two == 65 || four == 6011 || (four >= 6440 && four <= 6499)) return CardBrand.Discover;
            if (two == 35) return CardBrand.JCB;
            return CardBrand.NotRecognized;
        }

        protected T Pick(object value)
        {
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
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) => ImageSource.FromFile(Pick(value));
    }
}
