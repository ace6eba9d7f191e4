/*
 * Caches the app settings list fetched with WebApiService.GetAllSettings in a single shared
 * instance. GeAllSettings calls the service only while the cache is empty. GetSettingByKey makes
 * sure the list is loaded and then looks a setting up by key. CleanAllCategories replaces the
 * cache with an empty list, so the next read fetches again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public sealed class SettingsHelper
    {
        private static SettingsHelper instance = null;
        public List<SettingsModel> AllSettings = new List<SettingsModel>();
        private SettingsHelper()
        {

        }

        public static SettingsHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new SettingsHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// When the call fails or returns no settings, the list stays empty and the next call tries
        /// again. An error alert is shown only when a page is given and the response asks for it.
        /// </summary>
        internal async Task<List<SettingsModel>> GeAllSettings(Page page)
        {
            if (AllSettings.Count == 0)
            {
                var response = await WebApiService.GetAllSettings();
                if (response.IsSucceed)
                {
                    var model = (SettingsResponseModel)response.Data;
                    if (model != null)
                    {
                        if (model.Settings != null)
                        {
                            AllSettings = model.Settings;
                        }
                    }
                }
                else
                {
                    if (page != null)
                    {
                        if (response.ShowError)
                        {
                            await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                        }
                    }
                }
            }
            return AllSettings;
        }

        internal async Task<SettingsModel> GetSettingByKey(string Key)
        {
            await GeAllSettings(null);
            // Equals on a string compares exactly and is case-sensitive. Returns null when no
            // setting has the key.
            return AllSettings.FirstOrDefault(cc => cc.Key.Equals(Key));
        }

        internal void CleanAllCategories()
        {
            AllSettings = new List<SettingsModel>();
        }
    }
}
