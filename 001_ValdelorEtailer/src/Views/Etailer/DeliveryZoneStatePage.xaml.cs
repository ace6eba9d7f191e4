/*
 * Lists the delivery states of the country picked on the previous page and lets the user choose
 * one. The constructor stores the country and starts an unawaited load, which runs the activity
 * indicator around a web API call and then binds a view model of the results, or of an empty list
 * on failure. Choosing a state saves its id and name to temporary preferences and then opens the
 * county page for it.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryZoneStatePage : ContentPage
    {
        /// <summary>
        /// Stays null until GetStatesAsync finishes, and is replaced on every load.
        /// </summary>
        private BaseItemViewModel ViewModel;
        BaseItemModel selectedCountry = null;
        public DeliveryZoneStatePage(BaseItemModel selectedItem)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            selectedCountry = selectedItem;

            Title = LocalizationHelper.GetString("DeliveryZoneCity");

            // This call is not awaited, because a constructor cannot await, so the page appears at
            // once and fills in when the call returns.
            GetStates();
        }

        private async void GetStates()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await GetStatesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async Task GetStatesAsync()
        {
            var state = await WebApiService.GetStates(selectedCountry.Id, AddressTypeEnum.Delivery, false);
            if (state.IsSucceed)
            {
                // The cast throws InvalidCastException if Data holds anything other than a
                // List<BaseItemModel>.
                var items = (System.Collections.Generic.List<BaseItemModel>)state.Data;
                ViewModel = new BaseItemViewModel(items);
                BindingContext = ViewModel;
            }
            else
            {
                // The page still gets a view model when the call fails, so its bindings have a
                // context.
                ViewModel = new BaseItemViewModel(new System.Collections.Generic.List<BaseItemModel>());
                BindingContext = ViewModel;

                if (state.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), state.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = ((BaseItemModel)listView.SelectedItem);

            // Clearing SelectedItem in DelayedActionAsync raises this event again with a null
            // item, and the null check stops that from saving or navigating a second time.
            if (listView.SelectionMode == Xamarin.Forms.SelectionMode.Single && selectedItem != null)
            {
                await Utils.SaveIntPreferences(Constants.keyUserStateTemp, selectedItem.Id);
                await Utils.SaveStringPreferences(Constants.keyUserStateNameTemp, selectedItem.Name);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }

        public async Task DelayedActionAsync(int delay, BaseItemModel selectedItem)
        {
            // The handler passes 150 milliseconds, and the selection is cleared only after that
            // wait.
            await Task.Delay(delay);
            listView.SelectedItem = null;

            await Navigation.PushAsync(new DeliveryZoneCountyPage(selectedItem));
        }
    }
}
