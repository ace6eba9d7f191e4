/*
 * Builds the app shell: it sets the UI language from a saved culture, or falls back to default
 * language setup, before loading the XAML. It then watches connectivity and opens a modal
 * no-connection page when network access drops, and can show the tutorial modally.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using Rg.Plugins.Popup.Services;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SuperAppShell : Shell
    {

        /// <summary>
        /// Static, so one flag is shared by every shell instance.
        /// </summary>
        public static bool IsCartAdded = false;
        public SuperAppShell()
        {
            // The culture is applied before InitializeComponent, so the XAML is built under the
            // chosen language.
            if (!String.IsNullOrEmpty(Utils.GetStringPreferences(Constants.keyLanguageCulture)))
            {
                TranslateExtension.setAppResourse(Utils.GetStringPreferences(Constants.keyLanguageCulture));
            }
            else
            {
                LanguageHelper.SetLanguages();
            }
            InitializeComponent();

            Xamarin.Essentials.Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
           
        }

        async void Connectivity_ConnectivityChanged(object sender, Xamarin.Essentials.ConnectivityChangedEventArgs e)
        {
            // Only a full loss of access opens the page; any other network change pushes nothing.
            if (e.NetworkAccess == Xamarin.Essentials.NetworkAccess.None)
                await Navigation.PushModalAsync(new NoConnectionPage(true), true);
        }

      

        public async void ShowTutorialPage()
        {
            // The tutorial is wrapped in a NavigationPage so it gets its own navigation stack
            // inside the modal.
            await Current.Navigation.PushModalAsync(new NavigationPage(new TutorialPage(true)));
        }
    }
}
