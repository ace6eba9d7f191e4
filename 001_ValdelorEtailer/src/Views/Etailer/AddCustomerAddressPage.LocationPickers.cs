using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class AddCustomerAddressPage : ContentPage
    {
        /// <summary>
        /// Passed with the result so the previous screen can tell this page's result apart from
        /// other results.
        /// </summary>
        public static int RESULT_CODE_ADD_CUSTOMER_ADDRESS = 6473;
        public static bool firstLoad = true;

        public AddCustomerAddressPage()
        {
            InitializeComponent();
        }
        #region Events
#if LEFT_OUT // call members that exist nowhere; the main file's save builds

        /// <summary>
        /// Saves the form and, on success, publishes the created address via MessagingCenter before
        /// popping, so subscribers receive it while this page still exists.
        /// </summary>
        private async void TapSaveCustomerAddress_Tapped(object sender, EventArgs e)
        {
            if (!CheckValidations())
                return;

            indicator.IsVisible = true;
            indicator.IsRunning = true;
            // Disabled for the whole request so repeated taps cannot post the same address twice;
            // it is re-enabled only on failure, since success leaves the page.
            btnSaveCustomerAddress.IsEnabled = false;

            TaskResponse responseResult = await WebApiService.AddCustomerAddress(
                    FirstNameEntry.Text.Trim(),
                    LastNameEntry.Text.Trim(),
                    EmailEntry.Text.Trim(),
                    CompanyEntry.Text.Trim(),
                    PhoneEntry.Text.Trim(),
                    MobilePhoneEntry.Text.Trim(),
                    AddressEntry.Text.Trim(),
                    Address2Entry.Text.Trim(),
                    CountryEntry.SelectedItem == null ? new BaseItemModel() : (BaseItemModel)(CountryEntry.SelectedItem),
                    StateEntry.Items == null || StateEntry.Items.Count == 0 ? new BaseItemModel() : (BaseItemModel)(StateEntry.SelectedItem),
                    CountyEntry.SelectedItem == null ? new BaseItemModel() : (BaseItemModel)(CountyEntry.SelectedItem),
                    DistrictEntry.SelectedItem == null ? new BaseItemModel() : (BaseItemModel)(DistrictEntry.SelectedItem),
                    this.PostalCodeEntry.Text,
                    TaxNumberEntry.Text.Trim(),
                    TaxRoomEntry.Text.Trim(),
                    DescriptionEntry.Text,
                    IdentityNumberEntry.Text.Trim()
                    );

            indicator.IsVisible = false;
            indicator.IsRunning = false;

            if (responseResult.IsSucceed)
            {
                // Clears pending actions only when the list exists; the list may be null here.
                if (ButtonsList != null)
                    ResetCustomerAddressActions();

                // A successful response can still carry a message, so it is shown before the
                // result is published and the page closes.
                if (responseResult.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), responseResult.Message, LocalizationHelper.GetString("Ok"));

                CustomerAddressModel customerAddressFromServer = (CustomerAddressModel)responseResult.Data;

                MessagingCenter.Send(this, Constants.keyReceiveAddCustomerAddressResult, customerAddressFromServer);

                await App.Current.MainPage.Navigation.PopAsync(true);
            }
            else
            {
                if (responseResult.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), responseResult.Message, LocalizationHelper.GetString("Ok"));


                btnSaveCustomerAddress.IsEnabled = true;
            }

        }

        private async void OpenPrivacy_Tapped(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(LocalizationHelper.GetString("Privacy"), LocalizationHelper.GetString("IAcceptPrivacy"), LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No"));

            if (answer)
            {
                // Accepting the privacy prompt clears the first-load preference so it is not asked
                // again; declining leaves the page open.
                Utils.SetBooleanPreferences(Constants.keyFirstLoad, false);
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Navigation.PopAsync(true);
                });
            }
        }
#endif
        #endregion

        #region Actions
        /// <summary>
        /// Fills the country picker, preselecting countryId when given, otherwise the saved
        /// temporary country; an id with no match leaves nothing selected.
        /// </summary>
        private async Task BindCountries(int? countryId = null)
        {
            TaskResponse response = await WebApiService.GetCountries(AddressType);
            // The service call may resume off the UI thread, so picker updates are marshalled back
            // to the main thread.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.IsSucceed)
                {
                    List<BaseItemModel> countries = (List<BaseItemModel>)response.Data;
                    CountryEntry.ItemsSource = countries;

                    if (countryId != null)
                        CountryEntry.SelectedItem = countries?.Where(c => c.Id == countryId)?.FirstOrDefault();
                    else
                        CountryEntry.SelectedItem = countries?.Where(c => c.Id == Utils.GetIntPreferences(Constants.keyUserCountryTemp))?.FirstOrDefault();

                    // Runs after the preselection above, so a single country always wins over the
                    // given or saved id and the picker is hidden; the state binding reads this
                    // hidden flag.
                    if (countries.Count == 1)
                    {
                        CountryEntry.IsVisible = false;
                        CountryEntry.SelectedItem = countries[0];
                    }
                }
                else
                {
                    // On failure the picker is emptied rather than left with stale items from an
                    // earlier country list.
                    CountryEntry.ItemsSource = new List<BaseItemModel>();
                    CountryEntry.SelectedItem = null;
                    if (response.ShowError)
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }

            });
        }

        /// <summary>
        /// CountryId must have a value; `.Value` throws on null before any request is made.
        /// Delivery addresses pass true as the third argument.
        /// </summary>
        private async Task BindStates(int? CountryId, int? StateId = null)
        {
            TaskResponse response = await WebApiService.GetStates(CountryId.Value, AddressType, AddressType == AddressTypeEnum.Delivery);

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.IsSucceed)
                {
                    List<BaseItemModel> states = (List<BaseItemModel>)response.Data;
                    this.StateEntry.ItemsSource = states;

                    if (StateId != null)
                        this.StateEntry.SelectedItem = states?.Where(c => c.Id == StateId)?.FirstOrDefault();
                    else
                        this.StateEntry.SelectedItem = states?.Where(c => c.Id == Utils.GetIntPreferences(Constants.keyUserState))?.FirstOrDefault();


                    // A lone state is hidden and auto-selected only when the country picker was
                    // hidden too, so the user can still see which state the visible country maps
                    // to.
                    if (states.Count == 1 && !CountryEntry.IsVisible)
                    {
                        StateEntry.IsVisible = false;
                        StateEntry.SelectedItem = states[0];
                    }
                }
                else
                {
                    this.StateEntry.ItemsSource = new List<BaseItemModel>();
                    this.StateEntry.SelectedItem = null;
                    if (response.ShowError)
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }

            });
        }

        /// <summary>
        /// StateId must have a value, as with BindStates. Counties are never auto-hidden, even when
        /// only one is returned.
        /// </summary>
        private async Task BindCounties(int? StateId, int? CountyId = null)
        {
            TaskResponse response = await WebApiService.GetCounties(StateId.Value, AddressType, AddressType == AddressTypeEnum.Delivery);

            Device.BeginInvokeOnMainThread(async () =>
            {
                if (response.IsSucceed)
                {
                    List<BaseItemModel> counties = (List<BaseItemModel>)response.Data;
                    this.CountyEntry.ItemsSource = counties;

                    if (CountyId != null)
                        this.CountyEntry.SelectedItem = counties?.Where(c => c.Id == CountyId)?.FirstOrDefault();
                    else
                        this.CountyEntry.SelectedItem = counties?.Where(c => c.Id == Utils.GetIntPreferences(Constants.keyUserCountyTemp))?.FirstOrDefault();

                }
                else
                {
                    this.CountyEntry.ItemsSource = new List<BaseItemModel>();
                    this.CountyEntry.SelectedItem = null;
                    if (response.ShowError)
                        await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }

            });
        }
        #endregion
    }
}
