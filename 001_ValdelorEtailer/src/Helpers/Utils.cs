/*
 * Collects app-wide static helpers for startup navigation, persisted preferences, local search
 * history, request-parameter building, text formatting and validation, and platform actions such
 * as email, sharing, browsing and toasts. Startup flows from StartTheApp to
 * CallApplicationFirstPage and then StartAppShell, which pick the root page from saved preferences
 * and configuration flags. The preference getters and setters wrap Application.Current.Properties,
 * and the search-history methods store their list in it as one JSON string under a single key.
 * ApplyMask relies on SetPositions filling the shared _positions field before each use.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using MvvmHelpers;
using System.Threading.Tasks;
using Valdelor.Etailer.Services;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.CommunityToolkit.Extensions;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Interfaces;
using Plugin.Multilingual;
using Valdelor.Etailer.Views.Etailer;
using Xamarin.Essentials;
using System.Text.RegularExpressions;
using Xamarin.CommunityToolkit.UI.Views.Options;

namespace Valdelor.Etailer.Helpers
{
    public static class Utils
    {
        #region private variables
        /// <summary>
        /// Maps each literal (non-'X') mask index to its character. SetPositions overwrites it for
        /// each mask, so its contents belong to the most recent ApplyMask call.
        /// </summary>
        private static IDictionary<int, char> _positions;
        #endregion
        
        /// <summary>
        /// Joins the id, the exception message and the inner exception into one "Msg" string inside
        /// a JSON object.
        /// </summary>
        public static async Task ExLog(Exception _ex, string Id)
        {
            JObject jObject = new JObject();
            jObject.Add("Msg", "ExId:" + Id + " Message:" + _ex.Message + " InnerException:" + _ex.InnerException);
        }

        /// <summary>
        /// Picks the first root page in order: tutorial if it has not been seen and is enabled,
        /// then delivery-zone selection if no zone id is saved (0 means none), else the main shell.
        /// The first two paths wait twice as long as the shell path when delayTheStart is set.
        /// </summary>
        internal static async Task CallApplicationFirstPage(int delay = 0, bool delayTheStart = false)
        {
            if (!(GetBoolPreferences(Constants.keyTutorialSeen)) && ConstantHelper.ShowTutorialPage)
            {
                if (delayTheStart)
                    await Task.Delay(delay * 2);

                Application.Current.MainPage = new NavigationPage(new TutorialPage(true));
            }
            else if (GetIntPreferences(Constants.keyDeliveryZoneId) == 0)
            {
                if (delayTheStart)
                    await Task.Delay(delay * 2);

                if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zenralia)
                {
                    Application.Current.MainPage = new NavigationPage(new PreDeliveryZonePage());
                }
                else
                    Application.Current.MainPage = new NavigationPage(new PreDeliveryZonePage());
            }
            else
            {
                if (delayTheStart)
                    await Task.Delay(delay);

                StartAppShell();
            }
        }

        /// <summary>
        /// Returns the rounded magnitude of the change relative to oldPrice. For example, 80 to 60
        /// gives |60-80|/80*100 = 25. Because of Math.Abs, a rise from 80 to 100 also gives 25.
        /// Returns an empty string when oldPrice is 0 or when the rounded difference is 0.
        /// </summary>
        public static string calculatePercentageDiff(float oldPrice, float newPrice)
        {
            string percentageDiff = string.Empty;
            if (oldPrice != 0)
            {
                string percentageDifference = string.Format("{0:0}", (Math.Round((Math.Abs(newPrice - oldPrice)) / oldPrice * 100, 0)));

                if (!percentageDifference.Equals("0"))
                {
                    // The sign and the position of the percent symbol depend on the customer:
                    // "-25%" for FenreVio, and "%25" for all others.
                    if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.FenreVio)
                        percentageDiff = "-" + percentageDifference + "%";
                    else
                        percentageDiff = "%" + percentageDifference;
                }
            }
            return percentageDiff;
        }

        internal static async void StartAppShell()
        {
            // The handlers for these two messages are removed from the outgoing root page before
            // it is replaced.
            if (Application.Current.MainPage != null)
            {
                MessagingCenter.Unsubscribe<ContentPage, string>(Application.Current.MainPage, "ChangeCardTitle");
                MessagingCenter.Unsubscribe<ContentPage, string>(Application.Current.MainPage, "ChangeBadge");
            }

            // The campaign shell is used only when splash pages are enabled, the setting exists,
            // and its value parses as true. A missing setting or unparsable text falls back to the
            // plain shell.
            if (ConstantHelper.ShowSplashScreenPage)
            {
                SettingsModel campaingPageSetting = await SettingsHelper.GetInstance.GetSettingByKey("displaydefaultmenuitemsettings.displayhomepagecampaingmenu");
                if (campaingPageSetting != null)
                {
                    if (StringToBool(campaingPageSetting.Value))
                    {
                        Application.Current.MainPage = new AppShellWithCampaign();
                    }
                    else
                        Application.Current.MainPage = new AppShell();
                }
                else
                    Application.Current.MainPage = new AppShell();
            }
            else
                Application.Current.MainPage = new AppShell();
        }

        /// <summary>
        /// Opens the platform email composer. Both unsupported-feature and other exceptions are
        /// swallowed, so callers get no signal of failure.
        /// </summary>
        public static async Task SendEmail(string subject, string body, List<string> recipients)
        {
            try
            {
                var message = new EmailMessage
                {
                    Subject = subject,
                    Body = body,
                    To = recipients
                };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException)
            {
                // Email is not supported on this device
            }
            catch (Exception)
            {
                // Some other exception occurred
            }
        }

        /// <summary>
        /// Each Save*Preferences method stores the value under the key in the application
        /// properties and then persists the whole dictionary, so the value survives restarts.
        /// </summary>
        public static async Task SaveDoublePreferences(string key, double value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        internal static async void StartTheApp()
        {
            // With splash pages enabled, the splash page takes over the rest of startup. Otherwise
            // the first page is chosen at once with no delay.
            if (ConstantHelper.ShowSplashScreenPage)
            {
                Application.Current.MainPage = new NavigationPage(new SplashScreenPage());
            }
            else
            {
                await Utils.CallApplicationFirstPage(0);
            }
        }

        /// <summary>
        /// Chooses colours from the notification type. A type outside the four listed cases keeps
        /// the light-gray background and white text. The toast text comes from description, and it
        /// always shows for two seconds.
        /// </summary>
        public static async Task ShowToast(string title, string description, ToastNotificationType type = ToastNotificationType.Info, int duration = 2, object context = null, bool Clickable = true)
        {
            Color BackgroundColor = Color.LightGray;
            Color TextColor = Color.White;

            switch (type)
            {
                case ToastNotificationType.Info:
                    BackgroundColor = Color.FromHex("#5190CC");
                    TextColor = Color.White;
                    break;
                case ToastNotificationType.Success:
                    BackgroundColor = Color.FromHex("#339900");
                    TextColor = Color.White;
                    break;
                case ToastNotificationType.Warning:
                    BackgroundColor = Color.FromHex("#F98A32");
                    TextColor = Color.White;
                    break;
                case ToastNotificationType.Error:
                    BackgroundColor = Color.FromHex("#F0393F");
                    TextColor = Color.White;
                    break;
            }
            
            await Application.Current.MainPage.DisplayToastAsync(new ToastOptions
            {
                CornerRadius = new Thickness(10, 10, 10, 10),
                BackgroundColor = BackgroundColor,
                Duration = TimeSpan.FromSeconds(2),
                MessageOptions = new MessageOptions
                {
                    Message = description,
                    Padding = new Thickness(15),
                    Foreground = TextColor,
                    Font = Font.SystemFontOfSize(16)
                }
            });
        }

        public static async Task SaveIntPreferences(string key, int Id)
        {
            Application.Current.Properties[key] = Id;
            await Application.Current.SavePropertiesAsync();
        }

        public static async Task SaveBoolPreferences(string key, bool value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        internal static async Task SaveStringPreferences(string key, string value)
        {
            Application.Current.Properties[key] = value;
            await Application.Current.SavePropertiesAsync();
        }

        internal static async Task<TaskResponse> GetLocalSearchHistory()
        {
            TaskResponse response = new TaskResponse();

            try
            {
                string jsonResult = GetStringPreferences(Constants.keyLocalSearchHistory);
                if (!string.IsNullOrEmpty(jsonResult))
                {
                    List<BaseItemModel> items = JsonConvert.DeserializeObject<List<BaseItemModel>>(jsonResult.ToString());
                    response = new TaskResponse(true, items, true);
                }
                else
                {
                    response = new TaskResponse(false, null, msgShown: true);
                }
            }
            catch (Exception ex)
            {
                await Utils.ExLog(ex, "@1001");
                response = new TaskResponse(false, ex.Message, null, true);
            }

            return response;
        }

        /// <summary>
        /// Uses Enumerable.All, so an empty string counts as numeric. char.IsDigit also accepts
        /// non-ASCII Unicode decimal digits.
        /// </summary>
        internal static bool isNumericString(string text)
        {
            return text.All(char.IsDigit);
        }

        /// <summary>
        /// As with isNumericString, an empty string returns true.
        /// </summary>
        internal static bool isLetterString(string text)
        {
            return text.All(char.IsLetter);
        }

        /// <summary>
        /// Records only the literal characters of the mask. For example, "XXX-XX" yields {3:'-'}.
        /// An empty or null mask clears _positions, which makes ApplyMask return an empty result.
        /// </summary>
        private static void SetPositions(string Mask)
        {
            if (string.IsNullOrEmpty(Mask))
            {
                _positions = null;
                return;
            }

            Dictionary<int, char> literalPositions = new Dictionary<int, char>();
            for (int i = 0; i < Mask.Length; i++)
            {
                if (Mask[i] != 'X')
                {
                    literalPositions.Add(i, Mask[i]);
                }
            }
            _positions = literalPositions;
        }

        /// <summary>
        /// Inserts the mask's literal characters into the digits and cuts the result to the mask
        /// length. For example, "12345" with mask "XXX-XX" has '4' at index 3, so '-' is inserted
        /// to give "123-45". The input "1234567" gives "123-4567", which is cut to "123-45". A
        /// value that already holds the literal at that index, such as "123-45", is left as is.
        /// </summary>
        internal static string ApplyMask(string Value, string Mask)
        {
            string edit = string.Empty;

            // Leading zeros are dropped first, so "00123" is masked as "123" and an all-zero value
            // returns an empty string.
            Value = RemoveLeadingZeros(Value);
            if (string.IsNullOrWhiteSpace(Value))
            {
                return edit;
            }

            // Each pass rebuilds newEdit from the full Value rather than from edit, so the result
            // depends only on Value and Mask.
            foreach (char item in Value)
            {
                SetPositions(Mask);
                string newEdit = Value;
                if (string.IsNullOrWhiteSpace(newEdit))
                {
                    break;
                }
                if (_positions == null)
                {
                    break;
                }
                // An insert shifts later characters right, so each later literal index is compared
                // against the already-shifted string.
                foreach (KeyValuePair<int, char> _position in _positions)
                {
                    if (newEdit.Length >= _position.Key + 1)
                    {
                        string o = _position.Value.ToString();
                        if (newEdit.Substring(_position.Key, 1) != o)
                        {
                            newEdit = newEdit.Insert(_position.Key, o);
                        }
                    }
                }
                if (edit != newEdit)
                {
                    edit = newEdit;
                }
            }

            if (edit.Length > Mask.Length)
            {
                edit = edit.Substring(0, Mask.Length);
            }

            return edit;
        }

        /// <summary>
        /// Null, empty, and all-zero inputs return an empty string. For example, "0120" becomes
        /// "120", and inner and trailing zeros are kept.
        /// </summary>
        private static string RemoveLeadingZeros(string input)
        {
            if (input == null)
            {
                return string.Empty;
            }
            string output = input.TrimStart(new char[]
            {
                '0'
            });
            if (output.Length <= 0)
            {
                return string.Empty;
            }
            return output;
        }

        /// <summary>
        /// Moves the text to the front so the newest search comes first. For example, ["b","a"]
        /// plus "a" becomes ["a","b"]. Only the first entry with an equal name is removed, and the
        /// list has no length cap.
        /// </summary>
        internal static async Task AddTextToLocalHistory(string text)
        {
            TaskResponse response = await Utils.GetLocalSearchHistory();

            if (response.IsSucceed)
            {
                var history = (List<BaseItemModel>)response.Data;
                var findItem = history.FirstOrDefault(i => i.Name == text);
                if (findItem != null)
                {
                    history.Remove(findItem);
                }
                history.Insert(0, new BaseItemModel { Name = text });
                await Utils.SaveStringPreferences(Constants.keyLocalSearchHistory, JsonConvert.SerializeObject(history));
            }
            else
            {
                var searchHistoryItems = new List<BaseItemModel>();
                searchHistoryItems.Insert(0, new BaseItemModel { Name = text });
                await Utils.SaveStringPreferences(Constants.keyLocalSearchHistory, JsonConvert.SerializeObject(searchHistoryItems));
            }
        }

        /// <summary>
        /// Stores an empty JSON array rather than removing the key, so later reads succeed with an
        /// empty list.
        /// </summary>
        internal static async Task ClearLocalSearchHistory()
        {
            var searchHistoryItems = new List<BaseItemModel>();
            await Utils.SaveStringPreferences(Constants.keyLocalSearchHistory, JsonConvert.SerializeObject(searchHistoryItems));
        }

        /// <summary>
        /// Missing, null, or unparsable values read as false. bool.TryParse accepts "True" or
        /// "false" in any case.
        /// </summary>
        public static bool GetBoolPreferences(string key)
        {
            bool result = false;
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
                bool.TryParse(Application.Current.Properties[key].ToString(), out result);
            return result;
        }

        /// <summary>
        /// Escapes JSON punctuation for transport: quotes become '|', '{' becomes "&lt;~", and '}'
        /// becomes "~&gt;". For example, {"a":1} becomes &lt;~|a|:1~&gt;.
        /// </summary>
        public static string formatJsonForRestAction(string _jsonStr)
        {
            return _jsonStr.Replace("\"", "|").Replace("{", "<~").Replace("}", "~>");
        }

        /// <summary>
        /// Returns the stored value's ToString text, or an empty string when the key is missing or
        /// null.
        /// </summary>
        public static string GetStringPreferences(string key)
        {
            string result = string.Empty;
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
                result = Application.Current.Properties[key].ToString();
            return result;
        }

        /// <summary>
        /// ProductVariantId and CustomerPrice are always sent as 0. AlternativeProductOption is
        /// added only when positive, and ProductNote only when not null, so an empty note is still
        /// sent.
        /// </summary>
        internal static JObject CreateUpdateCartProductsParams(int productId, float quantity, int alternativeProductOption, bool isUpdate, string productNote)
        {
            JObject jRequestParams = new JObject();

            try
            {
                jRequestParams.Add("ProductId", productId);
                jRequestParams.Add("ProductVariantId", 0);
                jRequestParams.Add("Qty", quantity);
                jRequestParams.Add("CustomerPrice", 0);
                jRequestParams.Add("IsUpdate", isUpdate);

                if (alternativeProductOption > 0)
                    jRequestParams.Add("AlternativeProductOption", alternativeProductOption);

                if (productNote != null)
                    jRequestParams.Add("ProductNote", productNote);
            }
            catch (Exception)
            {
                return jRequestParams;
            }
            return jRequestParams;
        }

        /// <summary>
        /// Flag filters are added only when true, and price bounds only when positive. An exception
        /// while filling returns the object built so far, which then lacks PagingInfo.
        /// </summary>
        internal static JObject CreateProductSearchParams(string keywords, int pageNumber, bool? isPromotion, float minPrice, float maxPrice, int sortOrderId, int categoryId, List<int> categories, List<int> manufacturers, bool? isFavorite, bool? isPurchased, bool? isFeatured)
        {
            JObject jRequestParams = new JObject();

            try
            {
                if (isFavorite.HasValue && isFavorite.Value)
                {
                    jRequestParams.Add("Favorite", true);
                }
                if (isPurchased.HasValue && isPurchased.Value)
                {
                    jRequestParams.Add("Purchased", true);
                }
                if (isFeatured.HasValue && isFeatured.Value)
                {
                    jRequestParams.Add("Featured", true);
                }
                if (isPromotion.HasValue && isPromotion.Value)
                {
                    jRequestParams.Add("Promotion", true);
                }
                if (minPrice > 0)
                {
                    jRequestParams.Add("PriceRangeMin", minPrice);
                }
                if (maxPrice > 0)
                {
                    jRequestParams.Add("PriceRangeMax", maxPrice);
                }
                // FilterKey is always sent empty, and OrderBy and the two image sizes are always
                // present.
                jRequestParams.Add("FilterKey", "");

                jRequestParams.Add("OrderBy", sortOrderId);
                jRequestParams.Add("ImageSize", 300);
                jRequestParams.Add("ImageSizeMid", 800);
                // Keywords is included only when non-empty, and a null keywords argument throws
                // here.
                if (keywords.Length > 0)
                {
                    jRequestParams.Add("Keywords", keywords);
                }
                // A positive categoryId takes precedence and sends a one-element Categories array.
                // The categories list is used only when no single id is given.
                if (categoryId > 0)
                {
                    var catArray = new int[1];
                    catArray[0] = categoryId;
                    var catJsonArray = new JArray();
                    catJsonArray.Add(catArray[0]);
                    jRequestParams.Add("Categories", catJsonArray);
                }
                else if (categories.Count > 0)
                {
                    var catArray = new int[categories.Count];
                    var catJsonArray = new JArray();
                    for (int i = 0; i < categories.Count; i++)
                    {
                        catArray[i] = categories[i];
                        catJsonArray.Add(catArray[i]);
                    }
                    jRequestParams.Add("Categories", catJsonArray);
                }

                if (manufacturers.Count > 0)
                {
                    var manuArray = new int[manufacturers.Count];
                    var manuJsonArray = new JArray();
                    for (int i = 0; i < manufacturers.Count; i++)
                    {
                        manuArray[i] = manufacturers[i];
                        manuJsonArray.Add(manuArray[i]);
                    }
                    jRequestParams.Add("Manufacturers", manuJsonArray);
                }

                // The page number comes from the caller, while the page size is fixed by
                // Constants.SearchPageSize.
                JObject jPagingInfoObject = new JObject();
                jPagingInfoObject.Add("PageNumber", pageNumber);
                jPagingInfoObject.Add("PageSize", Constants.SearchPageSize);

                jRequestParams.Add("PagingInfo", jPagingInfoObject);
            }
            catch (Exception)
            {
                return jRequestParams;
            }
            return jRequestParams;
        }

        /// <summary>
        /// Missing, null, or non-integer values read as 0, which CallApplicationFirstPage treats as
        /// no delivery zone chosen.
        /// </summary>
        public static int GetIntPreferences(string key)
        {
            int result = 0;
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
                int.TryParse(Application.Current.Properties[key].ToString(), out result);
            return result;
        }

        internal static bool isEmailAddress(string mailText)
        {
            string pattern = @"^[_A-Za-z0-9-\+]+(\.[_A-Za-z0-9-]+)*@[A-Za-z0-9-]+(\.[A-Za-z0-9]+)*(\.[A-Za-z]{2,})$";
            return Regex.IsMatch(mailText, pattern);
        }

        /// <summary>
        /// Asks the platform-registered IAppHandler whether the package is installed, and both
        /// platform branches make the same call.
        /// </summary>
        internal static bool checkAppIsInstalled(string packageName)
        {
            bool result = false;
            if (Device.RuntimePlatform == Device.Android)
            {
                result = DependencyService.Get<IAppHandler>().IsAppInstalled(packageName);
            }
            else
            {
                result = DependencyService.Get<IAppHandler>().IsAppInstalled(packageName);
            }
            return result;
        }

        /// <summary>
        /// Missing, null, or unparsable values read as 0. Parsing uses the current culture on the
        /// value's ToString text.
        /// </summary>
        internal static double GetDoublePreferences(string key)
        {
            double result = 0.0F;
            if (Application.Current.Properties.ContainsKey(key) && Application.Current.Properties[key] != null)
                double.TryParse(Application.Current.Properties[key].ToString(), out result);
            return result;
        }

        /// <summary>
        /// Converts null to an empty string and otherwise returns the object's ToString text.
        /// </summary>
        internal static string getString(object text)
        {
            if (text != null)
            {
                return text.ToString();
            }
            return "";
        }

        /// <summary>
        /// Keeps only ASCII letters and digits, so spaces, punctuation and accented letters are
        /// removed. For example, "Ab-1 ç" becomes "Ab1". Null or empty input returns an empty
        /// string.
        /// </summary>
        internal static string RemoveSpecialCharacters(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                Regex rgx = new Regex("[^a-zA-Z0-9]+", RegexOptions.Compiled);
                return rgx.Replace(text, "");
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Removes each shortest "&lt;...&gt;" run, so "&lt;b&gt;Hi&lt;/b&gt;" becomes "Hi".
        /// Because '.' does not match a newline, a tag split across lines stays in place.
        /// Whitespace-only input returns an empty string.
        /// </summary>
        internal static string StripHTML(string input)
        {
            if (!string.IsNullOrEmpty(input) && !string.IsNullOrWhiteSpace(input))
                return Regex.Replace(input, "<.*?>", String.Empty);
            else
                return string.Empty;
        }

        /// <summary>
        /// Replaces Turkish-specific letters with their closest ASCII letters by position in the
        /// two parallel arrays, so both arrays must stay the same length and aligned. For example,
        /// "Çiğ" becomes "Cig". The 'I' and 'i' pairs map to themselves.
        /// </summary>
        internal static string NormalizeCharacters(string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                char[] trchars = { 'ı', 'I', 'ğ', 'i', 'İ', 'Ğ', 'ç', 'Ç', 'ş', 'Ş', 'ö', 'Ö', 'ü', 'Ü' };
                char[] engchars = { 'i', 'I', 'g', 'i', 'I', 'G', 'c', 'C', 's', 'S', 'o', 'O', 'u', 'U' };

                for (int i = 0; i < trchars.Length; i++)
                    text = text.Replace(trchars[i], engchars[i]);
            }
            else
            {
                text = string.Empty;
            }
            return text;
        }

        /// <summary>
        /// Tries the requested mode first, then SystemPreferred, then the default overload. A
        /// failure of all three is swallowed silently.
        /// </summary>
        internal static async Task OpenBrowser(string url, BrowserLaunchMode mode = BrowserLaunchMode.SystemPreferred)
        {
            try
            {
                await Browser.OpenAsync(url, mode);
            }
            catch (Exception)
            {
                try
                {
                    await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
                }
                catch (Exception)
                {
                    try
                    {
                        await Browser.OpenAsync(url);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Opens the platform share sheet with plain text.
        /// </summary>
        public static async Task ShareText(string title, string text)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Title = title,
                Text = text
            });
        }

        /// <summary>
        /// Shares through the request's Uri property instead of Text.
        /// </summary>
        public static async Task ShareUri(string title, string uri)
        {
            await Share.RequestAsync(new ShareTextRequest
            {
                Title = title,
                Uri = uri
            });
        }

        /// <summary>
        /// Flips the view's enabled state, so two calls restore the original.
        /// </summary>
        public static void EnableToggle(View view)
        {
            view.IsEnabled = !view.IsEnabled;
        }

        /// <summary>
        /// Returns the parsed value for text such as "true" or " False " (case and surrounding
        /// whitespace are ignored). Null, empty, or any other text returns false.
        /// </summary>
        public static bool StringToBool(string s)
        {
            bool b;
            if (bool.TryParse(s, out b))
                return b;

            return false;
        }
    }
}
