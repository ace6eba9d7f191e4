/*
 * Shows three delivery option buttons whose handlers all run one navigation helper. The helper
 * saves a preference flag, pushes PreDeliveryZonePage, then drops this page from the stack.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryOptionsPage : ContentPage
    {
        public DeliveryOptionsPage()
        {
            InitializeComponent();
            
            // An empty string gives a blank back-button title on pages pushed from here.
            NavigationPage.SetBackButtonTitle(this, "");
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(this.GetType().Name, this.GetType().Name);
        }


        private async void NavigateToPreDeliveryZonePageWithTypeId(int appNo)
        {
            await Utils.SaveBoolPreferences(Constants.keyTutorialSeen, true);
            await Navigation.PushAsync(new PreDeliveryZonePage());

            // Removal runs only after the push has completed, so the new page is already on top.
            // Going back from it skips this page.
            Navigation.RemovePage(this);



        }
        private void delivery_option1Button_Clicked(object sender, EventArgs e)
        {
            NavigateToPreDeliveryZonePageWithTypeId(1);
        }

        private void delivery_option2Button_Clicked(object sender, EventArgs e)
        {
            NavigateToPreDeliveryZonePageWithTypeId(2);
        }

        private void delivery_option3Button_Clicked(object sender, EventArgs e)
        {
            NavigateToPreDeliveryZonePageWithTypeId(3);
        }
    }
}
