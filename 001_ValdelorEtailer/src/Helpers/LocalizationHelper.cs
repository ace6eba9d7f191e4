/*
 * Looks up a translation for a key, falling back to the key itself when no translation is found.
 */
using System;
namespace Valdelor.Etailer.Helpers
{
    public static class LocalizationHelper
    {
        public static string GetString(string sourceText)
        {
            string result = sourceText;
            if (!string.IsNullOrEmpty(result))
            {
                result = TranslateExtension.getTranslationByKey(sourceText);
            }

            if (string.IsNullOrEmpty(result))
            {
                result = sourceText;
            }

            // A null sourceText ends here, so callers always get a non-null string.
            if (string.IsNullOrEmpty(result))
            {
                result = String.Empty;
            }

            return result;
        }
    }
}
