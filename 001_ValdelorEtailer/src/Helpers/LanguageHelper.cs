/*
 * Fetches the languages the service offers and, while no culture is saved yet, saves a starting
 * language to preferences.
 */
using System.Linq;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;

namespace Valdelor.Etailer.Helpers
{
    public static class LanguageHelper
    {
        /// <summary>
        /// Declared async void, so callers cannot await it and the saves may still be pending when
        /// the caller continues. Nothing is written when the request fails or a culture is already
        /// saved, so an earlier choice is kept. The device culture name is matched exactly against
        /// each LanguageCulture; if none matches, the entry for ConstantHelper.DefaultLanguage is
        /// used, and if that is missing too, no language is saved.
        /// </summary>
        public static async void SetLanguages()
        {
            var task = await WebApiService.GetLanguages();
            if (task.IsSucceed)
            {
                var data = (Models.Response.LanguageResponseModel)task.Data;

                var languages = data.Languages;

                //Dil SharedPreferences içeirisnde kayıtlı mı?
                if (string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.keyLanguageCulture)))
                {
                    LanguageModel currentCulture = languages.Where(c => c.LanguageCulture == TranslateExtension.CI.Name).FirstOrDefault();

                    //Ondan dolayı telefonun sahip olduğu Culture'ı kaydet
                    if (currentCulture != null)
                    {
                        // Id, name and culture are saved together; the culture is the value
                        // CustomerUrlHelper reads to choose links.
                        await Utils.SaveIntPreferences(Constants.keyLanguageId, currentCulture.Id);
                        await Utils.SaveStringPreferences(Constants.keyLanguageName, currentCulture.Name);
                        await Utils.SaveStringPreferences(Constants.keyLanguageCulture, currentCulture.LanguageCulture);
                    }
                    else
                    {
                        //Ondan dolayı Dil olarak varsayılan dili kaydet
                        LanguageModel defaultCulture = languages.Where(c => c.LanguageCulture == ConstantHelper.DefaultLanguage).FirstOrDefault();
                        if (defaultCulture != null)
                        {
                            await Utils.SaveIntPreferences(Constants.keyLanguageId, defaultCulture.Id);
                            await Utils.SaveStringPreferences(Constants.keyLanguageName, defaultCulture.Name);
                            await Utils.SaveStringPreferences(Constants.keyLanguageCulture, defaultCulture.LanguageCulture);
                        }
                    }
                }
            }
        }
    }
}
