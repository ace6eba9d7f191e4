/*
 * XAML markup extension and static lookup over the SDK's embedded AppResources strings, using the
 * culture in CI. CI starts as the Multilingual plugin's current culture and is changed by
 * setAppResourse. ProvideValue throws for a missing key, while getTranslationByKey returns null.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Plugin.Multilingual;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.NotificationSDK.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Created on the first lookup; ResourceId is a const, so its value is available here even
        /// though it is declared below.
        /// </summary>
        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        private const string ResourceId = "Valdelor.NotificationSDK.Resources.AppResources";
        public string Text { get; set; }
        public static CultureInfo CI = CrossMultilingual.Current.CurrentCultureInfo;


        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null) return "";
            string translation = resmgr.Value.GetString(Text, CI);
            if (translation == null)
            {
                throw new ArgumentException( $"Key '{Text}' was not found in resources '{ResourceId}' for culture '{CI.Name}'.", "Text");
            }
            return translation;
        }


        public static string getTranslationByKey(string key)
        {
            string translation = resmgr.Value.GetString(key, CI);
            return translation;
        }

        public static void setAppResourse(string culture)
        {
            // An unknown culture name throws CultureNotFoundException.
            CI = new CultureInfo(culture);
        }
    }
}
