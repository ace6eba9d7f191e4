using System;
using Valdelor.Crypto.Helper;

namespace Valdelor.NotificationSDK.Extensions
{
    /// <summary>
    /// String extension.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Encrypt the specified text.
        /// </summary>
        /// <param name="str">Text.</param>
        public static string Encrypt(this String str)
        {

            String debugKey = "YOUR_ENCRYPTION_KEY";
            // Encrypt and Decrypt must derive the key the same way and pass the same IV, or values
            // written by one cannot be read by the other.
            debugKey = ValdeLorCryptHelper.getHashSha256(debugKey, 32);


            ValdeLorCryptHelper valdelorCrypt = new ValdeLorCryptHelper();

            return valdelorCrypt.encrypt(str, debugKey, "YOUR_IV_16_CHARS");
        }

        /// <summary>
        /// Decrypt the specified str.
        /// </summary>
        /// <returns>The decrypt.</returns>
        /// <param name="str">String.</param>
        public static String Decrypt(this String str)
        {
            String debugKey = "YOUR_ENCRYPTION_KEY";
            debugKey = ValdeLorCryptHelper.getHashSha256(debugKey, 32);

            ValdeLorCryptHelper valdelorCrypt = new ValdeLorCryptHelper();

            return valdelorCrypt.decrypt(str, debugKey, "YOUR_IV_16_CHARS");
        }

        /// <summary>
        /// Converts the Date to the string of the format ddMMyyyyHHmm
        /// </summary>
        public static string ToFormattedDate(this DateTime date)
        {
            // This gives 12 digits with the day first, a 24-hour clock and no separators, using
            // the current culture's calendar.
            return date.ToString("ddMMyyyyHHmm");
        }
    }
}
