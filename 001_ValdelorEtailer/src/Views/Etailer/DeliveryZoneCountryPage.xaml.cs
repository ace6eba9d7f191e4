/*
 * Shows the countries available for delivery and records the one the user picks before moving on
 * to the state step. The constructor clears the temporary address preferences and starts loading
 * countries, with the activity indicator running while the load is in progress. If exactly one
 * country comes back, it is saved and the page moves on without showing the list. Otherwise the
 * list is bound for the user to choose from. Both paths save the country id and then go through
 * DelayedActionAsync, which replaces this page with DeliveryZoneStatePage.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryZoneCountryPage : ContentPage
    {
        BaseItemViewModel ViewModel;
        public DeliveryZoneCountryPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("DeliveryZoneCountry");
            NavigationPageCustomTitle.Text = LocalizationHelper.GetString("DeliveryZoneCountry");
            ShellCustomTitle.Text = LocalizationHelper.GetString("DeliveryZoneCountry");
            // Neither call is awaited, so the saving of the cleared properties may still be
            // pending when the country request starts.
            ClearTempPreferences();
            GetCountries();
        }

        async void ClearTempPreferences()
        {
            Application.Current.Properties.Remove(Constants.keyUserCountryTemp);
            Application.Current.Properties.Remove(Constants.keyUserStateTemp);
            Application.Current.Properties.Remove(Constants.keyUserCountyTemp);
            Application.Current.Properties.Remove(Constants.keyUserDistrictTemp);
            Application.Current.Properties.Remove(Constants.keyUserStateNameTemp);
            Application.Current.Properties.Remove(Constants.keyUserCountyNameTemp);

            await Application.Current.SavePropertiesAsync();
        }

        /// <summary>
        /// The two main-thread dispatches wrap the await, so the indicator stops only after the
        /// load has finished.
        /// </summary>
        async void GetCountries()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            await GetCountriesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async Task GetCountriesAsync()
        {
            TaskResponse response = await WebApiService.GetCountries(Helpers.AddressTypeEnum.Delivery);

            if (response.IsSucceed)
            {
                var itemList = (List<Models.BaseItemModel>)response.Data;
                ViewModel = new BaseItemViewModel(itemList);

                // Zero or several countries show the page; a zero count gives an empty list. One
                // country, for example Id 7, saves 7 and skips the choice.
                if (itemList.Count > 1 || itemList.Count == 0)
                {
                    BindingContext = ViewModel;
                }
                else
                {
                    await Helpers.Utils.SaveIntPreferences(Constants.keyUserCountryTemp, itemList[0].Id);
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedActionAsync(150, itemList[0]);
                    });
                }
            }
            else
            {
                // On failure an empty model is still bound, so the page has a binding context, and
                // the alert appears only when ShowError is set.
                ViewModel = new BaseItemViewModel(new List<Models.BaseItemModel>());
                BindingContext = ViewModel;

                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Models.BaseItemModel selectedItem = (Models.BaseItemModel)listView.SelectedItem;

            // Clearing SelectedItem in DelayedActionAsync raises this event again with null, and
            // the null check stops that second call.
            if (listView.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                await Helpers.Utils.SaveIntPreferences(Constants.keyUserCountryTemp, selectedItem.Id);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }

        public async Task DelayedActionAsync(int delay, Models.BaseItemModel selectedItem)
        {
            // The short wait lets the selection be seen before the page changes.
            await Task.Delay(delay);
            listView.SelectedItem = null;
            await Navigation.PushAsync(new DeliveryZoneStatePage(selectedItem));
            // Removing this page after the push means going back from the state page skips the
            // country list.
            Navigation.RemovePage(this);
        }
    }
}
