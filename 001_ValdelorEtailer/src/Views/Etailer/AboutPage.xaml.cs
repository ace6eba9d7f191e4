/*
 * Builds the About screen. The constructor sets a localized title and shows only those menu rows
 * whose language-specific customer URL is not blank. The first time the page appears, it records
 * version tracking and shows the app version and build. Tapping a row whose ClassId matches one of
 * five keys pushes a web viewer onto the Shell navigation stack, titled with a localized string
 * and loaded with the same URL that made the row visible.
 */
using Valdelor.Etailer.Helpers;
using System;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            Title = LocalizationHelper.GetString("About");
            // An empty back-button title means pages pushed from here show a back button without
            // this page's title text.
            NavigationPage.SetBackButtonTitle(this, "");

            SetMenuItemVisibility();
        }

        /// <summary>
        /// OnAppearing runs again whenever the page returns to view, such as after popping a
        /// WebPageViewer; this flag limits the version summary to the first appearance of this page
        /// instance.
        /// </summary>
        bool FirstLoad = true;
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (FirstLoad)
            {
                SetVersionSummary();
            }
            FirstLoad = false;
        }

        private void SetVersionSummary()
        {
            // Track records the running version in the Essentials version history. For version 1.2
            // and build 15, the label reads "V:1.2 B:15".
            VersionTracking.Track();
            var version = VersionTracking.CurrentVersion;
            var build = VersionTracking.CurrentBuild;
            txtTrackVersion.Text = "V:" + version + " B:" + build;
        }





        #region PageNavigation
        private void SetMenuItemVisibility()
        {
            // The whitespace check also covers empty strings. This method only ever shows rows, so
            // a row whose URL is null or blank keeps the visibility set in XAML.
            if (!string.IsNullOrEmpty(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.FAQ)) && !string.IsNullOrWhiteSpace(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.FAQ)))
            {
                FAQ_Container.IsVisible = true;
            }
            if (!string.IsNullOrEmpty(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.PrivacyPolicy)) && !string.IsNullOrWhiteSpace(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.PrivacyPolicy)))
            {
                PrivacyPolicy_Container.IsVisible = true;
            }
            if (!string.IsNullOrEmpty(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.HowToUse)) && !string.IsNullOrWhiteSpace(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.HowToUse)))
            {
                HowToUse_Container.IsVisible = true;
            }
            if (!string.IsNullOrEmpty(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.AboutUs)) && !string.IsNullOrWhiteSpace(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.AboutUs)))
            {
                AboutUs_Container.IsVisible = true;
            }
            if (!string.IsNullOrEmpty(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.ContactUs)) && !string.IsNullOrWhiteSpace(CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.ContactUs)))
            {
                ContactUs_Container.IsVisible = true;
            }
        }


        private async void MenuItemClick(object sender, EventArgs e)
        {
            // Taps from anything other than a StackLayout are ignored.
            var selectedRetailInformation = sender as StackLayout;
            if (selectedRetailInformation == null)
                return;

            // ClassId values must match the XAML exactly; an unmatched ClassId falls through and
            // nothing happens.
            switch (selectedRetailInformation.ClassId)
            {
                case "FAQ":
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("App_FAQ"), CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.FAQ)));
                    break;
                case "PrivacyPolicy":
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("UserDataPrivacyPolicy"), CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.PrivacyPolicy)));
                    break;
                case "HowToUse":
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("App_HowToUse"), CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.HowToUse)));
                    break;
                case "AboutUs":
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("App_AboutUs"), CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.AboutUs)));
                    break;
                case "ContactUs":
                    await Shell.Current.Navigation.PushAsync(new WebPageViewer(LocalizationHelper.GetString("App_ContactUs"), CustomerUrlHelper.GetUrlWithLanguage(CustomerUrlHelper.CustomerUrlType.ContactUs)));
                    break;
            }
        }
        #endregion
    }
}
