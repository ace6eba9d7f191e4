/*
 * Static helpers used across the SDK: typed get and save wrappers over
 * Application.Current.Properties, Unix-time conversion, small string utilities, and
 * ValidateAndSaveConfig, which decrypts six config values and stores them under LibraryConstants
 * keys. Values written by the Save methods are persisted with SavePropertiesAsync. The Get
 * methods, and wrappers such as GetCurrentToken and IsTokenRegister, read those values back and
 * return defaults instead of throwing when a key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Valdelor.NotificationSDK.Extensions;
using Valdelor.NotificationSDK.Models.Response;
using Valdelor.NotificationSDK.Service;
using Xamarin.Forms;

namespace Valdelor.NotificationSDK.Helpers
{
    public class NotificationUtils
    {
        /// <summary>
        /// Exceptions Log from System.
        /// </summary>
        public static async Task ExLog(Exception _ex, string Id)
        {
            var msg = "ExId: " + Id + " Message: " + _ex.Message + " InnerException: " +
                _ex.InnerException?.ToString();
            JObject param = new JObject();
            param.Add("Msg", msg);
        }

        /// <summary>
        /// Convert given unixTime to DateTime object
        /// </summary>
        public static DateTime FromUnixTime(long unixTime)
        {
            // UTC epoch; returned unchanged when every conversion below fails.
            DateTime timeInDateTime =
                new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            try
            {
                // The value is read as milliseconds first, so 1000 means one second past the
                // epoch; the result's Kind is Unspecified, not Utc.
                DateTimeOffset dto = DateTimeOffset.FromUnixTimeMilliseconds(unixTime);
                timeInDateTime = dto.DateTime;
            }
            catch (Exception)
            {
                // Fallbacks for values outside the millisecond range; if these also throw, the
                // epoch is returned.
                try
                {
                    timeInDateTime =
                    DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime;
                }
                catch (Exception)
                {
                    try
                    {
                        timeInDateTime = timeInDateTime.AddSeconds(unixTime);
                    }
                    catch (Exception)
                    {
                    }
                }

            }

            return timeInDateTime;
        }

        /// <summary>
        /// Convert given unixTime to DateTime object
        /// </summary>
        public static DateTime FromUnixTime(string unixTimeStr)
        {
            long unixTime = 0;

            DateTime timeInDateTime =
                new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            // Text that is not a whole number, including null, returns the epoch; parsed values go
            // through the same milliseconds, seconds, epoch order as the long overload.
            if (long.TryParse(unixTimeStr, out unixTime))
            {

                try
                {
                    DateTimeOffset dto = DateTimeOffset.FromUnixTimeMilliseconds(unixTime);
                    timeInDateTime = dto.DateTime;
                }
                catch (Exception)
                {
                    try
                    {
                        timeInDateTime =
                        DateTimeOffset.FromUnixTimeSeconds(unixTime).DateTime;
                    }
                    catch (Exception)
                    {
                        try
                        {
                            timeInDateTime = timeInDateTime.AddSeconds(unixTime);
                        }
                        catch (Exception)
                        {
                        }
                    }

                }

                return timeInDateTime;
            }
            else
            {
                return timeInDateTime;
            }
        }

        /// <summary>
        /// Save double value to the preferences
        /// </summary>
        public static async Task SaveDoublePreferences(string key, double value)
        {
            // Each Save method overwrites the key in memory and then persists the whole properties
            // dictionary; Application.Current must be set.
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Save  int value to the preferences
        /// </summary>
        public static async Task SaveIntPreferences(string key, int Id)
        {
            Application.Current.Properties[key] = Id;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Save  bool value to the preferences
        /// </summary>
        public static async Task SaveBoolPreferences(string key, bool value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Save  string value to the preferences
        /// </summary>
        internal static async Task SaveStringPreferences(string key, string value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// Formats json string
        /// </summary>
        public static string formatJsonForRestAction(string _jsonStr)
        {
            // Masks JSON punctuation, so {"a":1} becomes <~|a|:1~>; a null argument throws.
            return _jsonStr.Replace("\"", "|").Replace("{", "<~").Replace("}", "~>");
        }

        /// <summary>
        /// Gets string from Preferences
        /// </summary>
        internal static string GetStringPreferences(string key)
        {
            string result = "";

            // A missing Application, a missing key or a null value all give the empty string; any
            // other value is turned into text with ToString.
            if (Application.Current != null && Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
            {
                result = Application.Current.Properties[key].ToString();
            }

            return result;
        }

        public static string GetCurrentToken()
        {
            return GetStringPreferences(
                LibraryConstants.keyCurrentPushToken);
        }

        public static string GetCurrentTokenPrefix()
        {
            return "";
        }


        public static bool IsTokenRegister()
        {
            return GetBoolPreferences(
                LibraryConstants.IsTokenRegister);
        }


        /// <summary>
        /// Gets int from Preferences
        /// </summary>
        internal static int GetIntPreferences(string key)
        {
            int result = 0;

            // Application.Current must be set. A missing key gives 0, and stored text that
            // int.TryParse rejects also gives 0, since a failed TryParse writes 0.
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
            {
                int.TryParse(Application.Current.Properties[key].ToString(), out result);
            }

            return result;
        }

        /// <summary>
        /// Gets bool from Preferences
        /// </summary>
        internal static bool GetBoolPreferences(string key)
        {
            // Defaults to true when the key is missing, but a stored value that bool.TryParse
            // rejects yields false, because a failed TryParse writes false.
            bool result = true;

            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
            {
                bool.TryParse(Application.Current.Properties[key].ToString(), out result);
            }

            return result;
        }

        /// <summary>
        /// Gets double from Preferences
        /// </summary>
        internal static double GetDoublePreferences(string key)
        {
            double result = 0.0;

            // A missing key or an unparsable stored value gives 0.0.
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
            {
                double.TryParse(Application.Current.Properties[key].ToString(), out result);
            }

            return result;
        }

        /// <summary>
        /// Gets String from given parameter
        /// </summary>
        internal static string getString(object text)
        {
            if (text is null) return "";

            return text.ToString();
        }

        /// <summary>
        /// Removes all special chars
        /// </summary>
        internal static string RemoveSpecialCharacters(string text)
        {
            // Keeps only ASCII letters and digits, so "Çay-2 ok!" becomes "ay2ok"; letters with
            // diacritics are dropped too.
            return Regex.Replace(text, "[^a-zA-Z0-9]+", "", RegexOptions.Compiled);
        }

        /// <summary>
        /// Validates and saves config
        /// </summary>
        public static async Task<bool> ValidateAndSaveConfig(
            string encryptedApiEndpoint,
            string encryptedApiKey,
            string encryptedConfigVersion,
            string encryptedFromId,
            string encryptedSenderId,
            string encryptedSettingList)
        {
            // Every field is checked before returning, so each empty one is reported on the
            // console, not only the first; nothing is stored unless all six are present.
            bool IsValid = true;

            if (string.IsNullOrEmpty(encryptedApiEndpoint))
            {
                Console.WriteLine("API_ENDPOINT_CANNOT_BE_EMPTY");
                IsValid = false;
            }
            if (string.IsNullOrEmpty(encryptedApiKey))
            {
                Console.WriteLine("API_KEY_CANNOT_BE_EMPTY");
                IsValid = false;
            }
            if (string.IsNullOrEmpty(encryptedConfigVersion))
            {
                Console.WriteLine("API_ENDPOINT_CANNOT_BE_EMPTY");
                IsValid = false;
            }
            if (string.IsNullOrEmpty(encryptedFromId))
            {
                Console.WriteLine("FORM/APP_ID_CANNOT_EMPTY");
                IsValid = false;
            }
            if (string.IsNullOrEmpty(encryptedSenderId))
            {
                Console.WriteLine("API_ENDPOINT_CANNOT_BE_EMPTY");
                IsValid = false;
            }
            if (string.IsNullOrEmpty(encryptedSettingList))
            {
                Console.WriteLine("SETTING_LIST_CANNOT_BE_EMPTY");
                IsValid = false;
            }

            //Save to local preferences
            if (IsValid)
            {
                // Each value must decrypt to text with at least two '=' characters, and only the
                // part after the second one is stored: "a=b=value" stores "value" and "a=b=c=d"
                // stores "c". Fewer parts throw IndexOutOfRangeException, and values saved before
                // the throw stay saved.
                await SaveStringPreferences(
                    LibraryConstants.keyConfigApiEndpoint,
                    encryptedApiEndpoint.Decrypt().Split('=')[2])
                    ;
                await SaveStringPreferences(
                    LibraryConstants.keyConfigApiKey,
                    encryptedApiKey.Decrypt().Split('=')[2])
                    ;
                await SaveStringPreferences(
                    LibraryConstants.keyConfigVersion,
                    encryptedConfigVersion.Decrypt().Split('=')[2])
                    ;
                await SaveStringPreferences(
                    LibraryConstants.keyConfigFromId,
                    encryptedFromId.Decrypt().Split('=')[2])
                    ;
                await SaveStringPreferences(
                    LibraryConstants.keyConfigSenderId,
                    encryptedSenderId.Decrypt().Split('=')[2])
                    ;
                await SaveStringPreferences(
                    LibraryConstants.keyConfigSettingList,
                    encryptedSettingList.Decrypt().Split('=')[2])
                    ;
            }

            return IsValid;
        }

        /// <summary>
        /// Used to convert model to dictionary object with values
        /// </summary>
        public static Dictionary<string, object> ConvertFromObjectToDictionary(object arg)
        {
            // Maps each public property name to its current value by reflection, so an object
            // whose Name is "x" gives an entry "Name" → "x"; a null argument throws.
            return arg.GetType()
                .GetProperties()
                .ToDictionary(property => property.Name, property => property.GetValue(arg));
        }
    }
}
