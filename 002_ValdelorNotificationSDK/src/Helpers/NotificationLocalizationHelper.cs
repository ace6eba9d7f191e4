/*
 * Looks a text key up in the SDK's resource strings and falls back to the key itself when no
 * translation exists, so an unknown "Close" returns "Close"; null or empty input returns an empty
 * string.
 */
using Valdelor.NotificationSDK.Helpers;

namespace Valdelor.NotificationSDK.Helpers
{
    /// <summary>
    /// The notification localization helper.
    /// </summary>
    public static class NotificationLocalizationHelper
    {
        public static string GetString(string sourceText)
        {
            string resultText = sourceText;
            if (!string.IsNullOrEmpty(resultText))
            {
                resultText = TranslateExtension.getTranslationByKey(sourceText);
            }

            if (string.IsNullOrEmpty(resultText))
            {
                resultText = sourceText;
            }

            if (string.IsNullOrEmpty(resultText))
            {
                resultText = string.Empty;
            }

            return resultText;
        }
    }
}
