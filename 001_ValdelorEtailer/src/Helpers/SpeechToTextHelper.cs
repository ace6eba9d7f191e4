/*
 * Checks and requests microphone permission and, once it is granted, opens SpeakToSearchPage
 * modally on the navigation given to the constructor. StartToListen is the entry point and starts
 * the check without waiting for it. When permission is refused, iOS offers a trip to the system
 * settings only from the second refusal on, tracked by a saved preference, while Android just
 * shows a toast.
 */
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class SpeechToTextHelper
    {
        /// <summary>
        /// The navigation pushes the speech page and the page hosts the settings alert; both are
        /// fixed at construction.
        /// </summary>
        INavigation navigation;
        ContentPage CurrentPage;

        public SpeechToTextHelper(ContentPage contentPage, INavigation navigation)
        {
            CurrentPage = contentPage;
            this.navigation = navigation;
        }
      

        /// <summary>
        /// Runs as async void, so callers cannot await it and exceptions are handled here: any
        /// exception shows the not-allowed toast and sets the manual-permission flag.
        /// </summary>
        async void CheckPermission()
        {
            try
            {
                //Asking for permission if not granted
                if (await CrossPermissions.Current.CheckPermissionStatusAsync<MicrophonePermission>() != PermissionStatus.Granted)
                {

                    await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.Microphone);

                    var results = await CrossPermissions.Current.RequestPermissionAsync<MicrophonePermission>();

                    if (results == PermissionStatus.Granted)
                    {
                        //If permission granted opening the speech
                        await navigation.PushModalAsync(new SpeakToSearchPage(), false);
                    }
                    else
                    {
                        //If permission not granted 

                        switch (Device.RuntimePlatform)
                        {
                            // The first refusal finds the flag false and only saves true; a later
                            // refusal finds it true and calls AskToGoMicSettings. Because the flag
                            // is saved after the check, the first refusal never shows the settings
                            // prompt.
                            case Device.iOS:
                                if(Utils.GetBoolPreferences(Constants.keyAskManualMicrophonePermission))
                                {
                                    //After user cancel this alert we ask user do you want open dialog from settings.
                                    AskToGoMicSettings();
                                }
                                //Saved preferences for don't ask again
                                await Utils.SaveBoolPreferences(Constants.keyAskManualMicrophonePermission, true);
                                break;

                            case Device.Android:
                                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NotAllowedToUseMicrophone"), ToastNotificationType.Error);
                                break;
                        }
                    }

                }
                else
                {
                    //If permission granted opening the speech
                    await navigation.PushModalAsync(new SpeakToSearchPage(), false);
                }
            }
            catch (Exception ex)
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NotAllowedToUseMicrophone"), ToastNotificationType.Error);
                //Saved preferences for don't ask again
                await Utils.SaveBoolPreferences(Constants.keyAskManualMicrophonePermission, true);
            }
        }
        public async void AskToGoMicSettings()
        {
            
            // Allow opens the app's page in the iOS settings through the "app-settings:" URI, and
            // Cancel shows the not-allowed toast. As async void, it returns to its caller before
            // the user answers.
            if (await CurrentPage.DisplayAlert(LocalizationHelper.GetString("ApplicationPermisions"), LocalizationHelper.GetString("AllowToUseMicrophoneFromSettings"), LocalizationHelper.GetString("Allow"), LocalizationHelper.GetString("Cancel")))
            {
                Device.OpenUri(new Uri("app-settings:"));
            }
            else{
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("NotAllowedToUseMicrophone"), ToastNotificationType.Error);
            }
        }

        /// <summary>
        /// Returns as soon as the permission check has started; the speech page, if any, opens
        /// later.
        /// </summary>
        internal void StartToListen()
        {
            CheckPermission();
        }
    }
}
