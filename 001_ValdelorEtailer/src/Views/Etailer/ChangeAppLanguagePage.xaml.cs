/*
 * Lets the user pick the app's language from a list fetched from the web API. The constructor
 * starts the fetch without awaiting it, runs an activity indicator around the fetch and binds the
 * returned languages to the list. Selecting an item asks for confirmation. On acceptance the
 * language id, name and culture are stored in preferences and the culture is applied to resources.
 * Cached recently viewed, alternative option and category data are then cleared, two
 * MessagingCenter subscriptions on the main page are removed, and the app shell is started again.
 * Cancelling pops the current page from the main page's navigation stack.
 */
namespace Valdelor.Etailer.Views.Etailer
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Valdelor.Etailer.Helpers;
    using Valdelor.Etailer.Models;
    using Valdelor.Etailer.Models.Response;
    using Valdelor.Etailer.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Change Language Class
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeAppLanguagePage : ContentPage
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ChangeAppLanguagePage()
        {
            this.InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, string.Empty);
            this.Title = LocalizationHelper.GetString("ChangeTheAppLanguageTitle");

            // The load is not awaited, so the page shows before the list is filled and the
            // indicator covers the wait.
            this.GetLanguages();
           
        }

        /// <summary>
        /// Get Languages
        /// </summary>
        private async void GetLanguages()
        {
            // Indicator changes are marshalled to the UI thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                this.indicator.IsRunning = true;
            });

            await GetLanguagesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                this.indicator.IsRunning = false;
            });

           
        }

        /// <summary>
        /// Fetch languages back from API
        /// </summary>
        private async Task GetLanguagesAsync()
        {
            TaskResponse response = await WebApiService.GetLanguages();

            // A failed call shows an alert only when the response asks for one; otherwise the list
            // stays empty without notice.
            if (response.IsSucceed)
            {
                var languageResponse = (LanguageResponseModel)response.Data;
                this.listView.ItemsSource = languageResponse.Languages;
            }
            else if (response.ShowError)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        /// <summary>
        /// This event runs when selection has changed
        /// Depending on the selected item, we will update the language
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (LanguageModel)this.listView.SelectedItem;
            // SelectedItem is null when the selection is cleared, so that change does nothing.
            if ((this.listView.SelectionMode == SelectionMode.Single) && item != null)
            {
                var confirm = await DisplayAlert(LocalizationHelper.GetString("ChangeTheAppLanguageTitle"), LocalizationHelper.GetString("AreYouSureChangeLanguage"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));
                if (confirm)
                {
                    // The culture applied below is read back from these preferences, so the writes
                    // must finish first.
                    await Utils.SaveIntPreferences(Constants.keyLanguageId, item.Id);
                    await Utils.SaveStringPreferences(Constants.keyLanguageName, item.Name);
                    await Utils.SaveStringPreferences(Constants.keyLanguageCulture, item.LanguageCulture);

                    TranslateExtension.setAppResourse(Utils.GetStringPreferences(Constants.keyLanguageCulture));

                    // Cached content was loaded in the old language, so it is dropped and
                    // categories are flagged to load again.
                    RecentlyViewedHelper.GetInstance.ClearTheRecentlyViewed();
                    AlternativeProductOptionsHelper.CleanItems();

                    CategoryHelper.GetInstance.CleanAllCategories();
                    CategoryHelper.GetInstance.FirstLoad = true;

                    // Drops subscriptions tied to the current main page before the shell is
                    // started again.
                    MessagingCenter.Unsubscribe<ContentPage, string>(Application.Current.MainPage, "ChangeCardTitle");
                    MessagingCenter.Unsubscribe<ContentPage, string>(Application.Current.MainPage, "ChangeBadge");

                    Utils.StartAppShell();
                }
                else
                {
                    // Declining leaves the page rather than keeping the new selection.
                    await Application.Current.MainPage.Navigation.PopAsync();
                }
            }
        }

    }
}
