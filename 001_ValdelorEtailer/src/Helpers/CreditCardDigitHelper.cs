using System;
using System.Linq;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// Card number checks by card type, told apart by the number's first digits.
    /// </summary>
    public static class CreditCardDigitHelper
    {
        /// <summary>
        /// The dashes of the "XXXX-XXXX-XXXX-XXXX" mask.
        /// </summary>
        public const int SeperetorLength = 3;

        private static string Digits(string text)
        {
            return (text ?? string.Empty).Replace("-", string.Empty).Replace(" ", string.Empty);
        }

        private static bool StartsWith(string digits, int from, int to)
        {
            int length = from.ToString().Length;
            return digits.Length >= length && int.TryParse(digits.Substring(0, length), out int p) && p >= from && p <= to;
        }

        private static bool IsAmex(string digits)
        {
            return StartsWith(digits, 34, 34) || StartsWith(digits, 37, 37);
        }

        /// <summary>
        /// Allowed lengths for the card type the prefix shows; 16 while the type is not known yet.
        /// </summary>
        public static int[] CardNumberLengths(string prefix)
        {
            var digits = Digits(prefix);
            if (IsAmex(digits))
                return new[] { 15 };
            if (StartsWith(digits, 300, 305) || StartsWith(digits, 36, 36) || StartsWith(digits, 38, 39))
                return new[] { 14 };
            if (StartsWith(digits, 4, 4))
                return new[] { 13, 16, 19 };
            if (StartsWith(digits, 6011, 6011) || StartsWith(digits, 644, 649) || StartsWith(digits, 65, 65) || StartsWith(digits, 3528, 3589))
                return new[] { 16, 19 };
            return new[] { 16 };
        }

        public static int[] CVVNumberLengths(string prefix)
        {
            return IsAmex(Digits(prefix)) ? new[] { 4 } : new[] { 3 };
        }

        /// <summary>
        /// Digits only (mask dashes allowed), a length of its card type, and a valid Luhn check digit.
        /// </summary>
        public static bool CheckCardNumber(string cardNumber)
        {
            var digits = Digits(cardNumber);
            if (digits.Length == 0 || !digits.All(char.IsDigit) || !CardNumberLengths(digits).Contains(digits.Length))
                return false;
            int sum = 0;
            for (int i = 0; i < digits.Length; i++)
            {
                int n = digits[digits.Length - 1 - i] - '0';
                if (i % 2 == 1)
                {
                    n *= 2;
                    if (n > 9)
                        n -= 9;
                }
                sum += n;
            }
            return sum % 10 == 0;
        }

        /// <summary>
        /// True while the card can still be used (through the end of its month); callers read it
        /// that way. A two-digit year is taken as 20YY.
        /// </summary>
        public static bool IsExpDateExpired(int month, int year)
        {
            if (month < 1 || month > 12)
                return false;
            if (year < 100)
                year += 2000;
            var now = DateTime.Now;
            return year > now.Year || (year == now.Year && month >= now.Month);
        }
    }
}
