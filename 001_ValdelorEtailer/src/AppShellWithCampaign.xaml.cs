/*
 * Shell that applies a saved language culture, or a default language setup, before building its
 * UI. It then shows a no-connection modal whenever network access drops while it is the app's main
 * page, and can push a tutorial modal on demand.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Views;
using Valdelor.Etailer.Views.Etailer;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdelor.Etailer
{
    public partial class AppShellWithCampaign : Shell
    {
        public static bool IsCartAdded;

        public AppShellWithCampaign()
        {
            // Language is set before InitializeComponent so translations resolved while the XAML
            // loads use the chosen culture.
            if (!string.IsNullOrEmpty(Utils.GetStringPreferences(Services.Constants.keyLanguageCulture)))
            {
                TranslateExtension.setAppResourse(Utils.GetStringPreferences(Services.Constants.keyLanguageCulture));
            }
            else
            {
                LanguageHelper.SetLanguages();
            }

            InitializeComponent();


            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {

            // The MainPage check stops the modal from appearing once another page has replaced
            // this shell as the root.
            if (e.NetworkAccess == NetworkAccess.None && Application.Current.MainPage == this)
            {
                await Navigation.PushModalAsync(new NoConnectionPage(true), true);
            }
        }

        public async void ShowTutorialPage()
        {
            // Wrapping the tutorial in a NavigationPage gives the modal its own navigation stack.
            await Shell.Current.Navigation.PushModalAsync(new NavigationPage(new TutorialPage(true)));
        }


    }
}
