/*
 * Keeps the user on a page that cannot be backed out of until ConnectivityChanged reports internet
 * access. The handler then unsubscribes and either pops this modal or replaces the app's main
 * page, depending on stored tutorial and delivery-zone preferences.
 */
using System;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NoConnectionPage : ContentPage
    {
        private bool _isModal;
        public NoConnectionPage(bool isModal)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            _isModal = isModal;

            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (e.NetworkAccess == NetworkAccess.Internet)
            {
                // Unsubscribing before any await stops a later internet event from starting a
                // second navigation.
                Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

                if (_isModal) // is in a ModalPage
                { 
                    await Navigation.PopModalAsync();
                }
                else if (!Utils.GetBoolPreferences(Constants.keyTutorialSeen))
                {
                    Application.Current.MainPage = new NavigationPage(new TutorialPage(true));
                }
                else if(Utils.GetIntPreferences(Constants.keyDeliveryZoneId) == 0)
                {
                    Application.Current.MainPage = new NavigationPage(new PreDeliveryZonePage());
                }
                else
                {
                    Utils.StartAppShell();
                }
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the page cannot be left while
            // offline.
            return true;
        }
    }
}
