using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Reflection;
using System.Globalization;
using Valdelor.Etailer.Resources;
using System.Resources;

namespace Valdelor.Etailer.Helpers
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        const string ResourceId = "Valdelor.Etailer.Resources.AppResources";

        public string Text { get; set; }

        static readonly Lazy<ResourceManager> resmgr = new Lazy<ResourceManager>(() => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        public static CultureInfo CI = new CultureInfo(ConstantHelper.DefaultLanguage);

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";
            string translation = null;

            translation = resmgr.Value.GetString(Text, CI); //We pass the text/string identifier (text)

            if (translation == null)
            {
#if DEBUG
                throw new ArgumentException(
                    String.Format("Key '{0}' was not found in resources '{1}' for culture '{2}'.", Text, ResourceId, CI.Name),
                    "Text");
#else
				translation = Text;
#endif
            }
            return translation;

        }

        public static string getTranslationByKey(string key)
        {
            return resmgr.Value.GetString(key, CI);
        }

        public static void setAppResourse(string culture)
        {
            CI = new CultureInfo(culture);
        }
    }
}
