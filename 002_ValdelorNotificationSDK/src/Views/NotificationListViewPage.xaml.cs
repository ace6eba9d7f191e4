/*
 * Shows the list of notifications. It sets the localization culture before the XAML loads. It
 * fetches all notifications from the web API whenever the page appears or a refresh event fires,
 * binds the result to a fresh view model and shows or hides an empty-state container. The refresh
 * handler is attached in OnAppearing and detached in OnDisappearing, so event-driven reloads
 * happen only while the page is shown. Tapping an item clears the selection after a short delay,
 * subscribes to a refresh message from the detail page and pushes that page.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

// For more information on enabling Xaml in a template project
// visit https://aka.ms/xamarinforms-enablexaml

namespace Valdelor.NotificationSDK.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationListViewPage : ContentPage
    {
        ViewModels.NotificationItemViewModel ViewModel;

        public NotificationListViewPage(System.Globalization.CultureInfo culture)
        {
            // Set before InitializeComponent so the culture is already in place when the XAML is
            // built.
            Helpers.TranslateExtension.CI = culture;
            InitializeComponent();
            this.Title = Helpers.NotificationLocalizationHelper.GetString("Notifications");
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetAllNotification();
            var eventManager = DependencyService.Get<Interfaces.INotificationEventManager>();
            // Each appearance adds the handler once and OnDisappearing removes it; without that
            // pairing one refresh event would trigger several reloads.
            eventManager.NotificationListNeedsToBeRefreshed += OnNotificationListNeedsToBeRefreshed;
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            var eventManager = DependencyService.Get<Interfaces.INotificationEventManager>();

            //we need to detach!
            eventManager.NotificationListNeedsToBeRefreshed -= OnNotificationListNeedsToBeRefreshed;
        }

        #region Handle Event NotificationListNeedsToBeRefreshed
        public void OnNotificationListNeedsToBeRefreshed(object sender, Interfaces.NotificationExtraArgs e)
        {
            GetAllNotification();
        }
        #endregion
        /// <summary>
        /// Fire-and-forget wrapper used by the lifecycle and event handlers. The indicator is
        /// turned on, the fetch is awaited, then the indicator is turned off, both on the main
        /// thread so callers on any thread can use it.
        /// </summary>
        private async void GetAllNotification()
        {
            Device.BeginInvokeOnMainThread(() => { this.indicator.IsRunning = true; });
            await GetAllNotificationAsync();
            Device.BeginInvokeOnMainThread(() => { this.indicator.IsRunning = false; });
        }

        private async System.Threading.Tasks.Task GetAllNotificationAsync()
        {
            var response = await Service.NotificationWebApiService.GetAllNotifications(true);
            if (response.IsSucceed)
            {
                Models.Response.NotificationResponseModel responsedata;
                responsedata = (Models.Response.NotificationResponseModel)response.Data;
                // Every successful load replaces the view model rather than updating the old one.
                ViewModel = new ViewModels.NotificationItemViewModel(responsedata.Data.Notifications);
                // A count of zero shows the empty-state container; any other count hides it.
                if (responsedata.Data.Notifications.Count != 0 )
                    HideEmptyView();
                else
                    ShowEmptyView();
                this.BindingContext = ViewModel;

            }
            else
            {
                // On failure an empty list is bound, so items from an earlier load disappear and
                // the empty state shows.
                ViewModel = new ViewModels.NotificationItemViewModel(new System.Collections.Generic.List<Models.Response.NotificationApiModel>() { });
                this.BindingContext = ViewModel;
                ShowEmptyView();
            }
        }
        void ShowEmptyView()
        {
            this.EmptyViewContainer.IsVisible = true;
        }
        void HideEmptyView()
        {
            this.EmptyViewContainer.IsVisible = false;
        }
        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (Models.Response.NotificationApiModel)lstNatifications.SelectedItem;

            // Setting SelectedItem to null in DelayedActionAsync raises this event again; the null
            // check makes that second call do nothing.
            if (lstNatifications.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.DelayedActionAsync(150, selectedItem);
                });
            }
        }

        public void HandleNotificationListNeedsToBeRefreshed()
        {
            // Unsubscribing first keeps a single subscription even though this runs on every item
            // tap; the callback reloads only when the detail page sends true.
            MessagingCenter.Unsubscribe<NotificationDetailPage, bool>(
                               this, "NotificationListNeedsToBeRefreshed");

            MessagingCenter.Subscribe<NotificationDetailPage, bool>(
           this, "NotificationListNeedsToBeRefreshed", (MessagingCenterSender, arg) =>
           {
               if (arg)
               {
                   GetAllNotification();
               }
           });
        }
        public async System.Threading.Tasks.Task DelayedActionAsync(int delay,Models.Response.NotificationApiModel selectedItem)
        {
            // With the 150 ms passed by the caller, the tapped item stays highlighted that long
            // before the selection is cleared.
            await System.Threading.Tasks.Task.Delay(delay);

            lstNatifications.SelectedItem = null;
            HandleNotificationListNeedsToBeRefreshed();
           await Shell.Current.Navigation.PushAsync(new NotificationDetailPage(selectedItem,false));


        }

    }
}
