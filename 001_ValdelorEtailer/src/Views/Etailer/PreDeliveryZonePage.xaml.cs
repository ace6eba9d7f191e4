/*
 * Walks the user through choosing a delivery zone by asking the web API for delivery countries,
 * then states, then counties, skipping any level that returns exactly one entry. Each auto-picked
 * entry is stored as a temporary preference (its id, plus its name for state and county), and its
 * id is used to fetch the next level. The first level with several entries opens its selection
 * page, and a level with none shows a localized error alert. ChooseClicked starts the chain, and
 * GetCountries runs the activity indicator around it on the main thread.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreDeliveryZonePage : ContentPage
    {
        public PreDeliveryZonePage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            // The same localized text is set as the page Title and on both custom title labels, so
            // all three headings stay in step.
            Title = LocalizationHelper.GetString("ZoneSelection");

            NavigationPageCustomTitle.Text = LocalizationHelper.GetString("ZoneSelection");

            ShellCustomTitle.Text = LocalizationHelper.GetString("ZoneSelection");
        }

        /// <summary>
        /// Because this is async void, callers cannot await it and do not receive exceptions from
        /// GetCountriesAsync. The indicator stops only after the whole country, state and county
        /// chain, including any page push, has finished.
        /// </summary>
        private async void GetCountries()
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
            var response = await WebApiService.GetCountries(AddressTypeEnum.Delivery);

            // When a request does not succeed, the method ends with no alert. The states and
            // counties requests below follow the same rule.
            if (response.IsSucceed)
            {
                var itemList = (System.Collections.Generic.List<BaseItemModel>)response.Data;

                // Example: two countries returned opens the country list. One country, say with id
                // 5, is saved, and states are requested for id 5. Zero countries falls through to
                // the error alert at the end.
                if (itemList.Count > 1)
                {
                    await Navigation.PushAsync(new DeliveryZoneCountryPage());
                }
                else if (itemList.Count == 1)
                {
                    // The id is saved before the states request, so it stays stored even if that
                    // request fails.
                    await Utils.SaveIntPreferences(Constants.keyUserCountryTemp, itemList[0].Id);

                    var responseStates = await WebApiService.GetStates(itemList[0].Id, AddressTypeEnum.Delivery, false);

                    if (responseStates.IsSucceed)
                    {
                        var itemListStates = (System.Collections.Generic.List<BaseItemModel>)responseStates.Data;

                        // A count of zero shows an error alert instead of reading
                        // itemListStates[0].
                        if (itemListStates.Count > 1)
                        {
                            // The state page is given the single country item.
                            await Navigation.PushAsync(new DeliveryZoneStatePage(itemList[0]));
                        }
                        else if (itemListStates.Count == 1)
                        {
                            await Utils.SaveIntPreferences(Constants.keyUserStateTemp, itemListStates[0].Id);

                            await Utils.SaveStringPreferences(Constants.keyUserStateNameTemp, itemListStates[0].Name);

                            var responseCounties = await WebApiService.GetCounties(itemListStates[0].Id, AddressTypeEnum.Delivery, false);

                            if (responseCounties.IsSucceed)
                            {
                                var itemListCounties = (System.Collections.Generic.List<BaseItemModel>)responseCounties.Data;

                                if (itemListCounties.Count > 1)
                                {
                                    await Navigation.PushAsync(new DeliveryZoneCountyPage(itemListStates[0]));
                                }
                                else if (itemListCounties.Count == 1)
                                {
                                    await Utils.SaveIntPreferences(Constants.keyUserCountyTemp, itemListCounties[0].Id);

                                    await Utils.SaveStringPreferences(Constants.keyUserCountyNameTemp, itemListCounties[0].Name);

                                    // With a single county the chain ends at the district page,
                                    // which is given that county.
                                    await Navigation.PushAsync(new DeliveryZoneDistrictPage(itemListCounties[0]));
                                }
                                else
                                {
                                    await DisplayAlert(LocalizationHelper.GetString("Error"),
                                        LocalizationHelper.GetString("systemexception"),
                                        LocalizationHelper.GetString("Ok"));
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Error"),
                                LocalizationHelper.GetString("systemexception"),
                                LocalizationHelper.GetString("Ok"));
                        }
                    }
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Error"),
                        LocalizationHelper.GetString("systemexception"),
                        LocalizationHelper.GetString("Ok"));
                }
            }
        }

        /// <summary>
        /// Waits delay milliseconds and opens the state page for selectedItem. It then removes this
        /// page from the navigation stack, so going back from the state page skips it.
        /// </summary>
        public async Task DelayedActionAsync(int delay, BaseItemModel selectedItem)
        {
            await Task.Delay(delay); // time in ms

            await Navigation.PushAsync(new DeliveryZoneStatePage(selectedItem));

            Navigation.RemovePage(this);
        }

        /// <summary>
        /// Starts the lookup without awaiting it, so the handler returns while the requests are
        /// still running.
        /// </summary>
        private async void ChooseClicked(object sender, EventArgs e)
        {
            GetCountries();
        }
    }
}
