/*
 * Runs a voice search screen: it resolves a platform speech-to-text service, starts listening the
 * first time the page appears, and receives recognized text through MessagingCenter messages from
 * an ISpeechResultSender. Each result does one of three things: triggers a search, shows the text
 * with a retry button, or shows a not-recognized error. Which one depends on the platform, the
 * text length and the saved auto-search preference. Searching records the text in local history,
 * closes this modal page and opens a product list for it. The auto-search preference is seeded to
 * true the first time it is read.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class SpeakToSearchPage : ContentPage
    {
        /// <summary>
        /// Platform recognizer resolved in the constructor; StartRecognition and Search call it
        /// directly, while btnClose_Clicked uses a null-conditional call.
        /// </summary>
        private ISpeechToText _speechRecongnitionInstance;
        /// <summary>
        /// Cleared after the first OnAppearing, so subscribing and starting recognition happen only
        /// once per page instance.
        /// </summary>
        bool FirstLoad = true;

        public SpeakToSearchPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("SpeakToSearch");
            NavigationPage.SetHasNavigationBar(this, false);

            try
            {
                // If resolution throws, the exception message is shown in the result label and the
                // field keeps its default value.
                _speechRecongnitionInstance = DependencyService.Get<ISpeechToText>();
            }
            catch (Exception ex)
            {
                lblResult.Text = ex.Message;
            }

            SetAutomaticSearchSwitch();

            // Analytics are reported only when an analytics service is resolved.
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(this.Title, nameof(SpeakToSearchPage));
        }

        private async void SetAutomaticSearchSwitch() 
        {
            // The "has been set" flag makes the default apply once: on the first run auto-search
            // is stored as true, and later runs keep whatever the switch last saved.
            if (!Utils.GetBoolPreferences(Constants.keyDefaultAutoSearchSettingHasBeenSet))
            {
                await Utils.SaveBoolPreferences(Constants.keyDefaultAutoSearchSettingHasBeenSet, true);
                await Utils.SaveBoolPreferences(Constants.keyAutoSearch, true);
            }
            // Runs after the awaited saves, so on the first run the switch shows the seeded value.
            AutomaticSearchSwitch.IsToggled = Utils.GetBoolPreferences(Constants.keyAutoSearch);       
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // The rest of the method runs as a later continuation, after OnAppearing has returned
            // to its caller.
            await Task.Yield();
            if (FirstLoad)
            {
                // Results under this message are handled as non-final.
                MessagingCenter.Subscribe<Interfaces.ISpeechResultSender, string>(this, "SpeechRecognition", (sender, args) =>
                {
                    SpeechToTextFinalResultRecieved(args);
                });

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS, text from the speaking-stopped message is passed with IsFinal set to
                    // true. Only in that case can an iOS result lead to a search or to showing the
                    // recognized text.
                    MessagingCenter.Subscribe<Interfaces.ISpeechResultSender, string>(this, "iOSSpeakingStopped", (sender, args) =>
                    {
                        SpeechToTextFinalResultRecieved(args, true);
                    });
                }

                StartRecognition();
            }
            FirstLoad = false;
        }
        protected override void OnDisappearing()
        {
            // Subscriptions are keyed to this page, so removing them stops results from updating
            // the page while it is hidden.
            MessagingCenter.Unsubscribe<ISpeechResultSender, string>(this, "SpeechRecognition");

            if (Device.RuntimePlatform == Device.iOS)
            {
                MessagingCenter.Unsubscribe<ISpeechResultSender, string>(this, "iOSSpeakingStopped");
            }
            
        }

        private void StartRecognition()
        {
            try
            {
                // Resets the UI to the listening state: retry hidden, animation running, previous
                // text cleared.
                TryAgainButtonContainer.IsVisible = false;

                ListeningAnimation.PlayAnimation();
                lblResult.Text = string.Empty;
                RecognizedTextContainer.IsVisible = false;

                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the culture name "mk-MK" is replaced with "en-US"; every other
                    // culture name is passed unchanged.
                    _speechRecongnitionInstance.StartSpeechToText(Helpers.TranslateExtension.CI.Name == "mk-MK" ? "en-US" : Helpers.TranslateExtension.CI.Name);
                }
                else
                {
                    _speechRecongnitionInstance.StartSpeechToText(Helpers.TranslateExtension.CI.Name);
                }
            }
            catch (Exception ex)
            {
                ListeningAnimation.StopAnimation();
                RecognizedTextContainer.IsVisible = false;
                lblErrResult.Text = ex.Message;
                TryAgainButtonContainer.IsVisible = true;
                // Drops the result subscription after a start failure; TryAgainButton_Clicked
                // subscribes again before restarting.
                MessagingCenter.Unsubscribe<ISpeechResultSender, string>(this, "SpeechRecognition");
            }
        }

        private async void SpeechToTextFinalResultRecieved(string recognizedText, bool IsFinal = false)
        {
            // This sentinel text means nothing was recognized, and it is handled before any length
            // check.
            if (recognizedText == "NOT_RECOGNIZED")
            {
                ListeningAnimation.StopAnimation();                
                lblErrResult.IsVisible = true;
                lblErrResult.Text = Helpers.LocalizationHelper.GetString("NotRecognized");
                TryAgainButtonContainer.IsVisible = true;
                RecognizedTextContainer.IsVisible = false;
            }
            else
            {
                // The text is shown before it is validated, and Search later reads it back from
                // this label.
                lblResult.Text = recognizedText;

                //Check if automatic search and length of text is big enough, otherwise let user try again
                if (lblResult.Text.TrimEnd().TrimStart().Length >= Constants.MinLengthOfSearchText)
                {
                    // Android acts on every result, but iOS acts only when IsFinal is true, so
                    // non-final iOS results just update the label.
                    if (Device.RuntimePlatform == Device.Android)
                    {
                        if (Utils.GetBoolPreferences(Constants.keyAutoSearch))
                        {
                            Search();
                        }
                        else
                        {
                            // With auto-search off, listening stops and both the recognized-text
                            // container and the retry button are shown.
                            lblErrResult.IsVisible = false;
                            ListeningAnimation.StopAnimation();
                            TryAgainButtonContainer.IsVisible = true;
                            RecognizedTextContainer.IsVisible = true;
                        }
                    }
                    else if(Device.RuntimePlatform == Device.iOS & IsFinal)
                    {
                        if (Utils.GetBoolPreferences(Constants.keyAutoSearch))
                        {
                            Search();
                        }
                        else
                        {
                            lblErrResult.IsVisible = false;
                            ListeningAnimation.StopAnimation();
                            TryAgainButtonContainer.IsVisible = true;
                            RecognizedTextContainer.IsVisible = true;
                        }
                    }
                }
                else {
                    // Trimmed text is below the minimum, so listening stops and only the retry
                    // button is shown; RecognizedTextContainer keeps its current visibility.
                    lblErrResult.IsVisible = false;                   
                    ListeningAnimation.StopAnimation();
                    TryAgainButtonContainer.IsVisible = true;
                }
            }
        }

        private void TryAgainButton_Clicked(object sender, EventArgs e)
        {
            // Unsubscribing first ensures that a subscription left over from OnAppearing is not
            // doubled. The "iOSSpeakingStopped" subscription is not renewed here.
            MessagingCenter.Unsubscribe<ISpeechResultSender, string>(this, "SpeechRecognition");
            MessagingCenter.Subscribe<Interfaces.ISpeechResultSender, string>(this, "SpeechRecognition", (s, a) =>
            {
                SpeechToTextFinalResultRecieved(a);
            });
            StartRecognition();
        }

        private async void SearchButton_Clicked(object sender, EventArgs e)
        {
            Search();
        }

        private async void Search()
        {
            //Check length of search text
            string searchText = lblResult.Text;
            // Example: " Red Shoes " becomes "red shoes", which has length 9 and is searched when
            // MinLengthOfSearchText is 9 or less.
            searchText = searchText.TrimEnd().TrimStart().ToLower();
            if (searchText.Length >= Constants.MinLengthOfSearchText)
            {
                // Listening stops before the page navigates away.
                _speechRecongnitionInstance.StopSpeechToText();
                await Utils.AddTextToLocalHistory(searchText);
                // This modal page is popped first, then the product list is pushed onto the Shell
                // navigation stack.
                await Shell.Current.Navigation.PopModalAsync();
                await Shell.Current.Navigation.PushAsync(new ProductListPage(searchText));
            }
            else
            {
                // Too-short text shows an error-style toast whose message includes the minimum
                // length.
                Utils.ShowToast(Helpers.LocalizationHelper.GetString("Info"), string.Format(Helpers.LocalizationHelper.GetString("MinLengthOfSearchTextWarning"), Constants.MinLengthOfSearchText), ToastNotificationType.Error, 2, null, true);
            }
        }

        private async void btnClose_Clicked(object sender, EventArgs eventArgs)
        {
            _speechRecongnitionInstance?.StopSpeechToText();
            await Shell.Current.Navigation.PopModalAsync();
        }

        private async void btnSettings_Clicked(object sender, EventArgs eventArgs)
        {
            // The settings popup is an overlay on this page, shown and hidden only through its
            // visibility.
            SettingsPopUpview.IsVisible = true;
        }

        private async void SettingsPopUpviewClose_Clicked(object sender, EventArgs eventArgs)
        {
            SettingsPopUpview.IsVisible = false;
        }

        private async void AutomaticSearchSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            // Result handling reads this preference on each result, so a change applies from the
            // next result on.
            await Utils.SaveBoolPreferences(Constants.keyAutoSearch, AutomaticSearchSwitch.IsToggled);
        }
    }
}
