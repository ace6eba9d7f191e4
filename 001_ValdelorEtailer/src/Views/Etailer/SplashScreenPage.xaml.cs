/*
 * Shows one of four splash views picked by ConstantHelper.SplashScreenType, waits a delay that
 * depends on that type, loads all settings on a background task, then opens the application's
 * first page on the main thread. For the Mp4 type, the first page waits for two events: the
 * settings load finishing and the video ending. Both paths update three shared flags under
 * launchLock, so whichever event finishes second opens the page, and only once. When the page
 * appears on Android, it also checks and requests notification permission.
 */
using System;
using System.Threading.Tasks;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SplashScreenPage : ContentPage
    {
        /// <summary>
        /// Mp4 launch gate flags, read and written only inside launchLock because the settings task
        /// and the media event can run on different threads.
        /// </summary>
        private bool settingsReceived = false;
        private bool videoShowcaseEnded = false;
        private bool firstPageOpened = false;
        private readonly object launchLock = new object();

        public SplashScreenPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);
            Title = LocalizationHelper.GetString("SplashScreen");
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, nameof(SplashScreenPage));

            if (ConstantHelper.SplashScreenType == SplashScreenTypeEnum.Image)
            {
                SplashImageView.IsVisible = true;
                DelayedLaunchAsync(500);
            }
            else if (ConstantHelper.SplashScreenType == SplashScreenTypeEnum.Gif)
            {
                SplashGifView.IsVisible = true;
                DelayedLaunchAsync(2000);
            }
            else if (ConstantHelper.SplashScreenType == SplashScreenTypeEnum.Mp4)
            {
                videoContent.Source = "ms-appx:///splash_mp4.mp4";
                SplashMp4View.IsVisible = true;
                // No delay is needed here because the video's end, not a timer, holds back the
                // first page.
                DelayedLaunchAsync(0);
            }
            else 
            {
                SplashLogoView.IsVisible = true;
                DelayedLaunchAsync(500);
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Push Notification ask Permission
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    await DependencyService.Get<IPostNotificationPermissionService>().CheckAndRequestPermissions();
                    break;

                case Device.iOS:
                    break;

                case Device.UWP:
                    break;

                case Device.macOS:
                    break;
            }
        }

        public void DelayedLaunchAsync(int delay)
        {
            // The delay and the settings fetch run off the UI thread, which is why opening the
            // first page is dispatched back with BeginInvokeOnMainThread.
            Task.Run(async () =>
            {
                await Task.Delay(delay);

                // call all api
                await SettingsHelper.GetInstance.GeAllSettings(null);
                bool openFirstPage;
                lock (launchLock)
                {
                    settingsReceived = true;
                    // If the video already ended, this is true and the settings path opens the
                    // page. If the video is still playing, this is false and
                    // MediaElement_MediaEnded opens it later.
                    openFirstPage = settingsReceived && videoShowcaseEnded && !firstPageOpened;
                    // Records that the page is being opened, so the other path's check yields
                    // false and the page is not pushed a second time.
                    firstPageOpened |= openFirstPage;
                }

                if (ConstantHelper.SplashScreenType == SplashScreenTypeEnum.Mp4)
                {
                    if (openFirstPage)
                    {
                        Device.BeginInvokeOnMainThread(async () => 
                        {
                            Utils.CallApplicationFirstPage(0, true);
                        });
                    }
                }
                else
                {
                    // Non-Mp4 splash types ignore the flags and open the first page as soon as the
                    // settings are loaded.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        Utils.CallApplicationFirstPage(0, true);
                    });
                }
            });
        }

        void MediaElement_MediaEnded(System.Object sender, System.EventArgs e)
        {
            bool openFirstPage;
            lock (launchLock)
            {
                videoShowcaseEnded = true;
                // Same check as in DelayedLaunchAsync, so the first page opens only if the
                // settings finished earlier.
                openFirstPage = settingsReceived && videoShowcaseEnded && !firstPageOpened;
                firstPageOpened |= openFirstPage;
            }

            if (ConstantHelper.SplashScreenType == SplashScreenTypeEnum.Mp4)
            {
                if (openFirstPage)
                {
                     Device.BeginInvokeOnMainThread(async () =>
                     {
                         Utils.CallApplicationFirstPage(0, true);
                     });
                }
            }
        }

        void MediaElement_MediaOpened(System.Object sender, System.EventArgs e)
        {
            // Playback starts only once the media has opened, and it is marshalled to the main
            // thread to reach the view.
            Device.BeginInvokeOnMainThread(async () => 
            {
                videoContent.Play();
            });
        }
    }
}
