/*
 * Shows a localized tutorial slideshow whose slide images are picked by the stored language prefix
 * and bound through a SliderViewModel. In button mode, scrolling swaps Skip for Start on the last
 * slide, and Start records that the tutorial was seen and replaces this page with
 * PreDeliveryZonePage. In dialog mode the scroll handler does nothing and only a close button,
 * which pops the Shell's modal stack, is shown.
 */
using System;
using System.Collections.Generic;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Interfaces;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialPage : ContentPage
    {
        bool InteractiveUsageEnabled = true; // To prevent toggling the close/skip buttons in dialog mode.

		public TutorialPage(bool useButtons = true)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
			Title = LocalizationHelper.GetString("Help");
            // Keeps only the part before the first hyphen, so "fr-CA" gives "fr"; an empty
            // preference splits to an empty string, which the next check replaces with the default
            // language.
            string defaultLang = Utils.GetStringPreferences(Constants.keyLanguageCulture).Split('-')[0];

            if (string.IsNullOrEmpty(defaultLang))
                defaultLang = ConstantHelper.DefaultLanguage.Split('-')[0];

			// Slides are numbered from 1, so slide 2 in French loads "tutorial2fr.png".
			for (int iCount = 1; iCount <= ConstantHelper.TotorialPageCount; iCount++)
			{
				tutorials.Add(new SliderModel { Id = iCount, Name = $"Tutorial {iCount}", ImageUrl = $"tutorial{iCount}{defaultLang}.png" });
			}

            ViewModel = new SliderViewModel(tutorials);
            BindingContext = ViewModel;

            InteractiveUsageEnabled = useButtons;
            // Dialog mode hides both Skip and Start here, and the scroll handler's early return
            // keeps them hidden.
            if (!InteractiveUsageEnabled) {
                HideActionbuttons();
                ShowCloseButton();
            }
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(nameof(TutorialPage), nameof(TutorialPage));
        }

        private void ShowCloseButton()
        {
            CloseButon.IsVisible = true;
        }

        private void HideActionbuttons()
        {
            SkipButton.IsVisible = false;
            StartButton.IsVisible = false;
        }

        private List<SliderModel> tutorials = new List<SliderModel>();
		private SliderViewModel ViewModel;

		public async void OnCarouselViewScrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (!InteractiveUsageEnabled)
                return;

			// With three slides, index 2 is the last one and shows Start.
			if (e.CenterItemIndex == tutorials.Count - 1)
			{
                StartButton.IsVisible = true;
                SkipButton.IsVisible = false;
			} else {
                StartButton.IsVisible = false;
                SkipButton.IsVisible = true;
			}
        }

		private async void btnClose_Clicked(object sender, EventArgs eventArgs)
		{
			await Shell.Current.Navigation.PopModalAsync();
		}

		private async void Button_Clicked(object sender, EventArgs e)
		{
            await Utils.SaveBoolPreferences(Constants.keyTutorialSeen, true);
            await Navigation.PushAsync(new PreDeliveryZonePage());
			// Removing this page after the push keeps Back from returning to the tutorial.
			Navigation.RemovePage(this);
		}
	}
}
