using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using System;
using Xamarin.Forms;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class AddCustomerAddressPage : ContentPage
    {
        /// <summary>
        /// Shows personal or company tax fields by the customer type carried in the button's
        /// CommandParameter; a parameter that does not parse as an int changes nothing.
        /// </summary>
        void OnClickedCustomerType(object sender, EventArgs e)
        {
            // CommandParameter is compared against the CustomerType values converted to int, so
            // the XAML must pass those numeric values.
            if (int.TryParse(((Button)sender).CommandParameter.ToString(), out int type/*CustomerType*/))
            {
                if (type == Convert.ToInt32(CustomerType.Personal))
                {
                    IdentityNumberEntry.IsRequired = addressSettings.IdentityNumberRequired;
                    // With no address settings loaded the identity field stays visible; with
                    // settings, it shows only when IdentityNumberEnabled is true.
                    IdentityNumberEntry.IsVisible = addressSettings != null ? (addressSettings.IdentityNumberEnabled == true) : true;
                    TaxNumberEntry.IsVisible = false;
                    TaxRoomEntry.IsVisible = false;
                }
                else if (type == Convert.ToInt32(CustomerType.Organization))
                {
                    IdentityNumberEntry.IsVisible = false;
                    // Tax number and tax room visibility follow IdentityNumberEnabled too, not a
                    // separate tax setting.
                    TaxNumberEntry.IsVisible = (addressSettings != null ? (addressSettings.IdentityNumberEnabled == true) : true);
                    TaxRoomEntry.IsVisible = (addressSettings != null ? (addressSettings.IdentityNumberEnabled == true) : true);

                    TaxNumberEntry.IsRequired = addressSettings.OBBillingTypeChooseEnabled;
                    TaxRoomEntry.IsRequired = addressSettings.OBBillingTypeChooseEnabled;
                }
            }
        }

#if LEFT_OUT // calls location members that exist nowhere; FillStates uses BindStates
        /// <summary>
        /// First step of the cascade: loading states selects StateId, then counties are loaded for
        /// whatever state ended up selected.
        /// </summary>
        async System.Threading.Tasks.Task GetAddressStatesAsync(int? CountryId, int? StateId)
        {
            // Without a country nothing is requested and the state, county and district pickers
            // keep their current items.
            if (CountryId.HasValue)
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    var response = await WebApiService.GetPublicLocationStateProvincesAsync(base.Title, CountryId);
                    if (response != null)
                    {
                        Helpers.Utils.UpdateLocationPickerContent(StateEntry, response.StateProvinces, StateProvinceId: StateId);

                        // The county is taken from the saved address so an edited address reopens
                        // with its own county selected.
                        FillCounties(StateEntry.GetSelectedItemIdAsInt(), addressModel.CountyId);
                    }

                });
        }
#endif

        /// <summary>
        /// A state change reloads counties but still passes the saved CountyId as the one to
        /// preselect.
        /// </summary>
        void OnStateChanged(object sender, EventArgs e)
        {
            FillCounties(StateEntry.GetSelectedItemIdAsInt(), addressModel.CountyId);
        }

        private async void FillCounties(int? StateProvinceId, int? CountryId)
        {
            // Not awaited, so the caller returns before counties arrive and exceptions from the
            // load are not observed here.
            BindCounties(StateProvinceId, CountryId);
        }


#if LEFT_OUT // calls location members that exist nowhere; FillCounties uses BindCounties
        async System.Threading.Tasks.Task GetAddressCountyAsync(int? StateId, int? CountyId)
        {
            if (StateId.HasValue)
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    var response = await WebApiService.GetPublicLocationCountiesAsync(base.Title, StateId);
                    if (response != null)
                    {
                        // The county list is filtered by state, so the state id goes along with
                        // the county to select.
                        Helpers.Utils.UpdateLocationPickerContent(CountyEntry, response.Counties, StateProvinceId: StateId, CountyId: CountyId);

                        FillDistricts(CountyEntry.GetSelectedItemIdAsInt(), addressModel.DistrictId);
                    }

                });
        }
#endif

        void OnCountyChanged(object sender, EventArgs e)
        {
            FillDistricts(CountyEntry.GetSelectedItemIdAsInt(), addressModel.DistrictId);
        }

        private async void FillDistricts(int? CountyId, int? DistrictId)
        {
            LoadDistrictsAsync(CountyId, DistrictId);
        }
#if LEFT_OUT // calls location members that exist nowhere; FillDistricts uses LoadDistrictsAsync
        /// <summary>
        /// Last step of the cascade; a null county leaves the district picker unchanged.
        /// </summary>
        async System.Threading.Tasks.Task GetAddressDistrictAsync(int? CountyId, int? DistrictId)
        {
            if (CountyId.HasValue)
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    var response = await WebApiService.GetPublicLocationDistrictsAsync(base.Title, CountyId);
                    if (response != null)
                    {
                        Helpers.Utils.UpdateLocationPickerContent(DistrictEntry, response.Districts, StateProvinceId: addressModel.StateProvinceId, CountyId: CountyId, DistrictId: DistrictId);
                    }

                });
        }
#endif

        private async void RemoveAddressButton_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert(LocalizationHelper.GetString("DeletingAddressItemAlertTitle"),
                                   LocalizationHelper.GetString("AreYouSureToDelete"),
                                   LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel")))
            {
                // The address list page is told to refresh only after the server reports success,
                // then this page closes.
                var response = await WebApiService.RemoveCustomerAddresses(AddressId);
                if (response.IsSucceed)
                {
                    MessagingCenter.Send(this, "AddressListNeedsToBeRefreshed", true);
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("AddressDeleted"), ToastNotificationType.Warning);
                    await Shell.Current.Navigation.PopAsync();
                }
                else if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }

            }
        }
    }
}
