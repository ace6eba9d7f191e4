/*
 * Shows the districts of the county passed to the constructor and turns a tapped district into the
 * user's delivery location. On load it fetches the districts and binds them through a view model,
 * falling back to an empty list on failure. A tap saves the district to temporary preference keys
 * and then, after a short delay, asks the service for the delivery zone matching the temporary
 * country, state, county and district. Only when that lookup succeeds are the temporary values
 * copied to the permanent keys and the app shell restarted. A busy flag and the list's selection
 * mode keep a second tap from starting another lookup while one is running.
 */
using Newtonsoft.Json.Linq;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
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
    public partial class DeliveryZoneDistrictPage : ContentPage
    {
        /// <summary>
        /// Replaced on each load; on failure it wraps an empty list, so the page always has a
        /// binding context once loading ends.
        /// </summary>
        BaseItemViewModel ViewModel;

        BaseItemModel selectedCounty;

        /// <summary>
        /// Set when a tap is accepted and cleared only after the delivery zone lookup finishes, so
        /// taps in between are ignored.
        /// </summary>
        bool isDistrictSelectionRunning;

        public DeliveryZoneDistrictPage(BaseItemModel selectedItem)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            selectedCounty = selectedItem;

            Title = LocalizationHelper.GetString("DeliveryZoneDistrict");
            NavigationPageCustomTitle.Text = LocalizationHelper.GetString("DeliveryZoneDistrict");
            ShellCustomTitle.Text = LocalizationHelper.GetString("DeliveryZoneDistrict");

            // GetDistricts is async void, so the constructor returns before the districts arrive
            // and the indicator covers the wait.
            GetDistricts();
        }

        async void GetDistricts()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });


            await GetDistrictsAsync();


            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        async Task GetDistrictsAsync()
        {
            // Asks for the districts of the county chosen on the previous page, for the delivery
            // address type.
            TaskResponse response = await WebApiService.GetDistricts(selectedCounty.Id, AddressTypeEnum.Delivery, false);
            if (response.IsSucceed)
            {
                // A successful response is expected to carry a List<BaseItemModel> in Data; the
                // cast throws otherwise.
                List<BaseItemModel> items = (List<BaseItemModel>)response.Data;
                ViewModel = new BaseItemViewModel(items);
                this.BindingContext = ViewModel;
            }
            else
            {
                ViewModel = new BaseItemViewModel(new List<BaseItemModel>());
                this.BindingContext = ViewModel;
                // The empty list is bound before the alert, so the page shows no rows rather than
                // stale ones.
                if (response.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BaseItemModel selectedItem = (BaseItemModel)listView.SelectedItem;
            // Clearing SelectedItem later raises this event again with a null item, which fails
            // this check. The flag and the None selection mode both block repeat taps during a
            // lookup.
            if (listView.SelectionMode == SelectionMode.Single && selectedItem != null && !isDistrictSelectionRunning)
            {
                isDistrictSelectionRunning = true;
                // These temporary keys are promoted to the permanent ones only if the zone lookup
                // succeeds; otherwise the saved location stays unchanged.
                await Utils.SaveIntPreferences(Constants.keyUserDistrictTemp, selectedItem.Id);
                await Utils.SaveStringPreferences(Constants.keyUserDistrictNameTemp, selectedItem.Name);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }

        public async Task DelayedActionAsync(int delay, BaseItemModel selectedItem)
        {
            // With the 150 passed from the selection handler, the selection is cleared about 150
            // ms after the tap.
            await Task.Delay(delay);
            listView.SelectedItem = null;
            GetDeliveryZone();
        }

        async void GetDeliveryZone()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            // Selection stays off until the request returns, whether it succeeded or showed an
            // error, and then the flag is reset too.
            listView.SelectionMode = SelectionMode.None;

            await GetDeliveryZoneAsync();

            listView.SelectionMode = SelectionMode.Single;
            isDistrictSelectionRunning = false;

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        async Task GetDeliveryZoneAsync()
        {
            JObject jobject = new JObject();

            try
            {
                string userCountry = string.Empty;
                string userState = string.Empty;
                string userCounty = string.Empty;
                string userDistrict = string.Empty;
                // Each key is read only if present and non-null; otherwise its field keeps
                // string.Empty.
                if (Application.Current.Properties.ContainsKey(Constants.keyUserCountryTemp) && Application.Current.Properties[Constants.keyUserCountryTemp] != null)
                {
                    userCountry = Application.Current.Properties[Constants.keyUserCountryTemp].ToString();
                }
                if (Application.Current.Properties.ContainsKey(Constants.keyUserStateTemp) && Application.Current.Properties[Constants.keyUserStateTemp] != null)
                {
                    userState = Application.Current.Properties[Constants.keyUserStateTemp].ToString();
                }
                if (Application.Current.Properties.ContainsKey(Constants.keyUserCountyTemp) && Application.Current.Properties[Constants.keyUserCountyTemp] != null)
                {
                    userCounty = Application.Current.Properties[Constants.keyUserCountyTemp].ToString();
                }
                if (Application.Current.Properties.ContainsKey(Constants.keyUserDistrictTemp) && Application.Current.Properties[Constants.keyUserDistrictTemp] != null)
                {
                    userDistrict = Application.Current.Properties[Constants.keyUserDistrictTemp].ToString();
                }

                jobject.Add("countryid", userCountry);
                jobject.Add("stateprovinceid", userState);
                jobject.Add("countyid", userCounty);
                jobject.Add("districtid", userDistrict);
            }
            catch (Exception)
            {
            }
            
            // If reading the properties throws, the exception is swallowed and the request still
            // goes out with whichever fields were added before the failure.
            TaskResponse response = await WebApiService.GetDeliveryZone(jobject);
            if (response.IsSucceed)
            {
                // A successful response is expected to carry a single BaseItemModel, the matching
                // zone.
                BaseItemModel deliveryZone = (BaseItemModel)response.Data;

                await Utils.SaveIntPreferences(Constants.keyDeliveryZoneId, deliveryZone.Id);
                await Utils.SaveStringPreferences(Constants.keyDeliveryZoneName, deliveryZone.Name);

                // Promotes the temporary location to the permanent keys: four ids, and names for
                // state, county and district, with no country name.
                await Utils.SaveIntPreferences(Constants.keyUserCountry, Utils.GetIntPreferences(Constants.keyUserCountryTemp));
                await Utils.SaveIntPreferences(Constants.keyUserState, Utils.GetIntPreferences(Constants.keyUserStateTemp));
                await Utils.SaveStringPreferences(Constants.keyUserStateName, Utils.GetStringPreferences(Constants.keyUserStateNameTemp));
                await Utils.SaveIntPreferences(Constants.keyUserCounty, Utils.GetIntPreferences(Constants.keyUserCountyTemp));
                await Utils.SaveStringPreferences(Constants.keyUserCountyName, Utils.GetStringPreferences(Constants.keyUserCountyNameTemp));
                await Utils.SaveIntPreferences(Constants.keyUserDistrict, Utils.GetIntPreferences(Constants.keyUserDistrictTemp));
                await Utils.SaveStringPreferences(Constants.keyUserDistrictName, Utils.GetStringPreferences(Constants.keyUserDistrictNameTemp));

                // After the location changes, the recently viewed list is cleared and settings are
                // reloaded and awaited before the shell is restarted.
                RecentlyViewedHelper.GetInstance.ClearTheRecentlyViewed();
                await SettingsHelper.GetInstance.GeAllSettings(null);

                Utils.StartAppShell();
            }
            else if (response.ShowError)
            {
                // A failed lookup that does not ask for an error is silent; in both cases
                // GetDeliveryZone still re-enables selection.
                await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }
    }
}
