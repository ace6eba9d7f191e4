using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Views.Partial;
using Plugin.InputKit.Shared.Controls;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    /// <summary>
    /// Represents the home page, displaying recently viewed products and other content.
    /// </summary>
    public partial class HomePage : ContentPage
    {
        /// <summary>
        /// Called when the page appears.
        /// Updates content if the page is currently the presented page in Shell navigation.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Shell raises OnAppearing for pages that are not the visible tab too; without this
            // check the refresh would run for a hidden page.
            if ((Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage == this)
            {
                // Update the UI if this page is currently active
                SetProfilButton();
                SetDeliveryZone();
                SetNearestDeliveryTime();
                // Both loads are started without awaiting, so they run in parallel and exceptions
                // are not observed here.
                _ = GetUnReadNotificationAsync();
                // FirstLoad is passed negated, so the first appearance differs from later ones; it
                // is cleared only after the call starts.
                _ = GetRecentlyViewedAsync(!FirstLoad);
                FirstLoad = false;
            }
        }
    }
}
