/*
 * Shows a form for adding or editing one customer address. The constructor starts a load that
 * fetches the address settings first and then the address details. SetFormFields then fills the
 * fields and shows or hides each one from those settings. On save, ValidateForm checks the visible
 * fields in a fixed order and SaveAddressInfo copies the form into the loaded model and posts it.
 * PostSaveAdressResponseAsync then sends refresh messages and closes the page. The settings, the
 * loaded address and the personal/company tab position are held in fields that all of these steps
 * read.
 */
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCustomerAddressPage : ContentPage
    {
        /// <summary>
        /// Set to the same object as addressModel in SetFormFields, so saving writes the form
        /// values back into the loaded address and posts that object.
        /// </summary>
        AddressModel updateModel;
        public int AddressId;
        public AddressTypeEnum AddressType;
        /// <summary>
        /// Stays null until the settings call succeeds; GetAddressDetailAsync uses null to decide
        /// whether the settings or the details are fetched next.
        /// </summary>
        AddressSettingsModel addressSettings;
        /// <summary>
        /// The address returned by the details call; SetFormFields and OnCountryChanged read it, so
        /// they run only after that call succeeds.
        /// </summary>
        AddressModel addressModel;

        /// <summary>
        /// Holds the selected personal/company tab as an int compared against CustomerType values;
        /// it starts with the view model's default position until SetFormFields sets it from the
        /// address.
        /// </summary>
        CustomTabsViewModel CustomerTypeViewModel = new CustomTabsViewModel();

        public AddCustomerAddressPage(int AddressId, AddressTypeEnum AddressType)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            this.AddressId = AddressId;
            this.AddressType = AddressType;

            // For the Zenralia customer an address opened with no type is edited as an invoice
            // address, so the invoice-only fields and the customer type tabs apply to it.
            if(App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zenralia && this.AddressType == AddressTypeEnum.Undefined)
            {
                this.AddressType = AddressTypeEnum.Invoice;
            }

            // An id of 0 means a new address: the title reads as adding and the quick actions are
            // hidden; any other id is edited in place and keeps the same id when saved.
            if (AddressId == 0)
            {
                CustomTitle.Text = LocalizationHelper.GetString("AddAddress");
                QuickActionsContainer.IsVisible = false;
            }
            else
            {
                CustomTitle.Text = LocalizationHelper.GetString("AddressEdit");
                QuickActionsContainer.IsVisible = true;
            }
            GetAddressDetail();
        }

        /// <summary>
        /// Runs as async void from the constructor, so any exception here is not observed by the
        /// caller that opened the page.
        /// </summary>
        private async void GetAddressDetail()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            // Yielding and then waiting 200 ms lets the constructor return and the indicator start
            // before the network load begins.
            await Task.Yield();
            await Task.Delay(200);

            await GetAddressDetailAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera)
            {
                // This runs on every appearance, so the Zalmera minimum of 6 characters is set
                // again whenever the page comes back into view.
                IdentityNumberEntry.MinLength = 6;
            }
        }

        /// <summary>
        /// Runs in two passes: on the first call addressSettings is null, so it fetches the
        /// settings, stores them and calls itself again on the main thread, and that second call
        /// fetches the details. If either call fails, the form stays hidden, and an alert appears
        /// only when ShowError is set.
        /// </summary>
        private async Task GetAddressDetailAsync()
        {
            if (addressSettings != null)
            {
                await Task.Run(async () =>
                {
                    TaskResponse response = await WebApiService.GetAddressDetails(AddressId);
                    // The web call runs on a worker thread, so the page and its fields are touched
                    // only inside BeginInvokeOnMainThread.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (response.IsSucceed)
                        {
                            AddressDetailResponseModel responseDetail = (AddressDetailResponseModel)response.Data;
                            addressModel = responseDetail.Address;
                            MainScrollView.IsVisible = true;
                            indicator.IsRunning = false;
                            // SetFormFields needs both addressSettings and addressModel, which is
                            // why the details are fetched only after the settings.
                            SetFormFields();
                        }
                        else if (response.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                        }
                    });
                });
            }
            else
            {
                await Task.Run(async () =>
                {
                    TaskResponse response = await WebApiService.GetAddressSettings();
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        if (response.IsSucceed)
                        {
                            AddressSettingsResponseModel settingsResponse = (AddressSettingsResponseModel)response.Data;
                            addressSettings = settingsResponse.AddressSettings;

                            await GetAddressDetailAsync();

                        }
                        else if (response.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                        }
                    });
                });
            }


          
        }


        /// <summary>
        /// Fills the form from addressModel under the rules in addressSettings. Each optional field
        /// gets its text and required flag only when enabled, but its visibility is always set, so
        /// a disabled field is hidden with whatever text it already had.
        /// </summary>
        private void SetFormFields()
        {
            // Both names now point to one object, so the loaded address is the one edited and
            // sent.
            updateModel = addressModel;

            DescriptionEntry.Text = addressModel.Description;

            FirstNameEntry.Text = addressModel.FirstName;
            LastNameEntry.Text = addressModel.LastName;
            EmailEntry.Text = addressModel.Email;
            IdentityNumberEntry.Text = addressModel.IdentityNumber;
            TaxNumberEntry.Text = addressModel.TaxNumber;
            TaxRoomEntry.Text = addressModel.TaxOffice;


            if (addressSettings.CompanyEnabled)
            {
                CompanyEntry.Text = addressModel.Company;
                CompanyEntry.IsRequired = addressSettings.CompanyRequired;
            }
            CompanyEntry.IsVisible = addressSettings.CompanyEnabled;

            if (addressSettings.PhoneEnabled)
            {
                PhoneEntry.Text = Utils.ApplyMask(addressModel.PhoneNumber, PhoneEntry.TextMask);
                PhoneEntry.IsRequired = addressSettings.PhoneRequired;
            }
            PhoneEntry.IsVisible = addressSettings.PhoneEnabled;


              
            if (addressSettings.FaxEnabled)
            {
                // When the address has no fax number, the signed-in user's mobile number is masked
                // and shown instead.
                MobilePhoneEntry.Text = Utils.ApplyMask(string.IsNullOrEmpty(addressModel.FaxNumber) ? UserHelper.GetInstance.GetUserMobilePhone() : addressModel.FaxNumber, MobilePhoneEntry.TextMask);
                MobilePhoneEntry.IsRequired = addressSettings.FaxRequired;
            }
            MobilePhoneEntry.IsVisible = addressSettings.FaxEnabled;


            if (addressSettings.StreetAddressEnabled)
            {
                AddressEntry.Text = addressModel.Address1;
                AddressEntry.IsRequired = addressSettings.StreetAddressRequired;
            }
            AddressEntry.IsVisible = addressSettings.StreetAddressEnabled;


            if (addressSettings.StreetAddress2Enabled)
            {
                Address2Entry.Text = addressModel.Address2;
                Address2Entry.IsRequired = addressSettings.StreetAddress2Required;
            }
            Address2Entry.IsVisible = addressSettings.StreetAddress2Enabled;

            // Delivery addresses never carry an identity number: the field is cleared, made
            // optional and hidden.
            if(AddressType == AddressTypeEnum.Delivery)
            {
                IdentityNumberEntry.Text = "";
                IdentityNumberEntry.IsRequired = false;
                IdentityNumberEntry.IsVisible = false;
            }
            else
            {
                 
                // Uses the tab position as it stands before it is set from the address further
                // down; the identity fields are set again after that.
                if (addressSettings.IdentityNumberEnabled && CustomerTypeViewModel.PositionSelected == Convert.ToInt32(CustomerType.Personal))
                {
                    IdentityNumberEntry.Text = addressModel.IdentityNumber;
                    IdentityNumberEntry.IsRequired = addressSettings.IdentityNumberRequired;
                }
                IdentityNumberEntry.IsVisible = addressSettings.IdentityNumberEnabled && CustomerTypeViewModel.PositionSelected == Convert.ToInt32(CustomerType.Personal);
            }


            // The country list always gets the change handler and is always required, but it is
            // shown only when the settings enable it.
            CountryEntry.SetOnSelectedIndexChanged(OnCountryChanged);
            FillCountries(addressModel.CountryId);
            CountryEntry.IsRequired = true;
            CountryEntry.IsVisible = addressSettings.CountryEnabled;


            // State and county get their change handlers only when enabled; the district list has
            // no handler here.
            if (addressSettings.StateProvinceEnabled)
            {
                StateEntry.SetOnSelectedIndexChanged(OnStateChanged);
                StateEntry.IsRequired = true;
            }
            StateEntry.IsVisible = addressSettings.StateProvinceEnabled;

            if (addressSettings.CountyEnabled)
            {
                CountyEntry.SetOnSelectedIndexChanged(OnCountyChanged);
                CountyEntry.IsRequired = true;
            }
            CountyEntry.IsVisible = addressSettings.CountyEnabled;

            if (addressSettings.DistrictEnabled)
            {
                DistrictEntry.IsRequired = true;
            }
            DistrictEntry.IsVisible = addressSettings.DistrictEnabled;

            if (addressSettings.ZipPostalCodeEnabled)
            {
                PostalCodeEntry.Text = addressModel.ZipPostalCode;
                PostalCodeEntry.IsRequired = addressSettings.ZipPostalCodeRequired;
            }
            PostalCodeEntry.IsVisible = addressSettings.ZipPostalCodeEnabled;


            CustomerTypeContainer.BindingContext = CustomerTypeViewModel;
            try
            {
                // Maps the stored billing type to the tab: 0 selects Personal, and any other
                // number, say 2, selects position 2. If the conversion throws, Personal is used.
                CustomerType BillingAddressCustomerType = (CustomerType)Enum.ToObject(typeof(CustomerType), addressModel.BillingAddressType);
                if (Convert.ToInt32(BillingAddressCustomerType) == 0)
                {
                    CustomerTypeViewModel.PositionSelected = Convert.ToInt32(CustomerType.Personal);
                }
                else
                {
                    CustomerTypeViewModel.PositionSelected = Convert.ToInt32(BillingAddressCustomerType);
                }
            }
            catch
            {
                CustomerTypeViewModel.PositionSelected = Convert.ToInt32(CustomerType.Personal);
            }

            // The personal/company switch is only offered for invoice addresses, and never for the
            // FenreVio customer.
            if (AddressType == AddressTypeEnum.Invoice && App.AppCustomer != ValdelorMobileEtailerCustomerEnum.FenreVio)
            {
                CustomerTypeContainer.IsVisible = true;
            }
            else
            {
                CustomerTypeContainer.IsVisible = false;
            }


            // Sets the identity and tax fields again now that the tab is known. Personal with
            // identity enabled shows the identity number (except on delivery) and hides both tax
            // fields. Organization shows the tax number and tax office, each required only when
            // OBBillingTypeChooseEnabled is set. If identity numbers are disabled, neither branch
            // runs and the tax fields keep their visibility.
            if (CustomerTypeViewModel.PositionSelected == Convert.ToInt32(CustomerType.Personal) && addressSettings.IdentityNumberEnabled)
            {
                if (AddressType == AddressTypeEnum.Delivery)
                {
                    IdentityNumberEntry.Text = "";
                    IdentityNumberEntry.IsRequired = false;
                    IdentityNumberEntry.IsVisible = false;
                }
                else
                {
                    IdentityNumberEntry.Text = addressModel.IdentityNumber;
                    IdentityNumberEntry.IsRequired = addressSettings.IdentityNumberRequired;
                    IdentityNumberEntry.IsVisible = true;
                }

                TaxNumberEntry.IsVisible = false;
                TaxRoomEntry.IsVisible = false;
            }
            else if (addressSettings.IdentityNumberEnabled && CustomerTypeViewModel.PositionSelected == Convert.ToInt32(CustomerType.Organization))
            {
                IdentityNumberEntry.IsVisible = false;
                TaxNumberEntry.IsVisible = true;
                TaxRoomEntry.IsVisible = true;
                TaxNumberEntry.IsRequired = addressSettings.OBBillingTypeChooseEnabled;
                TaxRoomEntry.IsRequired = addressSettings.OBBillingTypeChooseEnabled;
            }

            // For a registered user adding a new address, the name and email come from the user
            // profile and replace what the empty model supplied.
            if (UserHelper.GetInstance.IsRegister && AddressId == 0)
            {
                FirstNameEntry.Text = UserHelper.GetInstance.GetUserFirstName();
                LastNameEntry.Text = UserHelper.GetInstance.GetUserLastName();
                EmailEntry.Text = UserHelper.GetInstance.GetUserEmail();
            }

            DescriptionEntry.FocusForEnrtry();
        }

        /// <summary>
        /// Calls GetCountries without awaiting it, so SetFormFields goes on while the countries are
        /// still loading.
        /// </summary>
        private async void FillCountries(int? countryId)
        {
            GetCountries(countryId);
        }
      

        private async Task GetCountries(int? countryId)
        {
            await BindCountries(countryId);
        }
        

        private async void FillStates(int? CountryId, int? StateId)
        {
            BindStates(CountryId, StateId);
        }

        /// <summary>
        /// Saves only after every check in ValidateForm passes; a failed check has already scrolled
        /// to the field at fault.
        /// </summary>
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            if (await ValidateForm())
            {
                await SaveAddressInfo();
            }
        }

        /// <summary>
        /// Copies every form value into updateModel, whether its field is visible or not. The phone
        /// values go through RemoveSpecialCharacters so the display mask is not sent. The list ids
        /// are read from the current selections.
        /// </summary>
        private async Task SaveAddressInfo()
        {
            updateModel.Id = Convert.ToInt32(AddressId);

            updateModel.CountryId = CountryEntry.GetSelectedItemIdAsInt();
            updateModel.StateProvinceId = StateEntry.GetSelectedItemIdAsInt();
            updateModel.CountyId = CountyEntry.GetSelectedItemIdAsInt();
            updateModel.DistrictId = DistrictEntry.GetSelectedItemIdAsInt();

            updateModel.BillingAddressType = CustomerTypeViewModel.PositionSelected;

            updateModel.Description = DescriptionEntry.Text;
            updateModel.FirstName = FirstNameEntry.Text;
            updateModel.LastName = LastNameEntry.Text;
            updateModel.Company = CompanyEntry.Text;
            updateModel.Email = EmailEntry.Text;
            updateModel.PhoneNumber = Utils.RemoveSpecialCharacters(PhoneEntry.Text);
            updateModel.FaxNumber = Utils.RemoveSpecialCharacters(MobilePhoneEntry.Text);
            updateModel.Address1 = AddressEntry.Text;
            updateModel.Address2 = Address2Entry.Text;
            updateModel.TaxNumber = TaxNumberEntry.Text;
            updateModel.TaxOffice = TaxRoomEntry.Text;

            updateModel.ZipPostalCode = PostalCodeEntry.Text;
            // Guests have their mobile number kept in preferences under a separate key for invoice
            // addresses and for all other address types.
            if (UserHelper.GetInstance.IsUserGuest())
            {
                if (AddressType == AddressTypeEnum.Invoice)
                {
                    Utils.SaveStringPreferences(Constants.keyGuestPhoneNumberOnInvoiceAddres, updateModel.FaxNumber);
                }
                else
                {
                    Utils.SaveStringPreferences(Constants.keyGuestPhoneNumberOnDeliveryAddres, updateModel.FaxNumber);

                }
            }
            // For invoice addresses, a non-blank identity number is sent as typed. Otherwise the
            // default invoice identity number is sent if the settings ask for it, and an empty
            // string if not. Other address types send the field text as is, which is empty for
            // delivery addresses since SetFormFields cleared it.
            if (AddressType == AddressTypeEnum.Invoice)
            {
                if (!String.IsNullOrEmpty(IdentityNumberEntry.Text) && !string.IsNullOrWhiteSpace(IdentityNumberEntry.Text))
                {
                    updateModel.IdentityNumber = IdentityNumberEntry.Text;
                }
                else if (addressSettings.IdentityNumberSetDefaultValue)
                {
                    updateModel.IdentityNumber = Constants.DefaultIdentityNumberForInvoice;
                }
                else
                {
                    updateModel.IdentityNumber = string.Empty;
                }
            }
            else
            {
                updateModel.IdentityNumber = IdentityNumberEntry.Text;
            }



            // Exactly one of these flags is set for delivery or invoice, and neither is set for an
            // undefined type.
            updateModel.IsDeliveryAddress = AddressType == AddressTypeEnum.Delivery ? true : false;
            updateModel.IsBillingAddress = AddressType == AddressTypeEnum.Invoice ? true : false;

            try
            {
                TaskResponse response = await WebApiService.SaveAddress(AddressModel.SetAddressModelObject(updateModel));
                await PostSaveAdressResponseAsync(response);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A response code of 0 is treated as failure: its message is shown and the page stays
        /// open. Any other code sends a message to refresh the address list, then a message for the
        /// new delivery or invoice address with the returned id. It then shows an added or updated
        /// toast depending on whether AddressId was 0, and pops the page.
        /// </summary>
        private async Task PostSaveAdressResponseAsync(TaskResponse response)
        {
            // The cast assumes response.Data is a SaveAddressResponseModel; any other object here
            // throws an InvalidCastException.
            SaveAddressResponseModel addressResponse = (SaveAddressResponseModel)response.Data;
            int AddedAddressId = addressResponse.AddressId;

            if (addressResponse.ResponseInfo.Code == 0)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), addressResponse.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
            }
            else
            {
                MessagingCenter.Send(this, "AddressListNeedsToBeRefreshed", true);
                if (AddressType == AddressTypeEnum.Delivery)
                {
                    MessagingCenter.Send(this, "NewDeliveryAddressAdded", AddedAddressId);
                }
                else if (AddressType == AddressTypeEnum.Invoice)
                {
                    MessagingCenter.Send(this, "NewInvoiceAddressAdded", AddedAddressId);
                }

                if (AddressId == 0)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("AddressAdded"), ToastNotificationType.Success, 2);
                }
                else
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("AddressUpdated"), ToastNotificationType.Success, 2);
                }
                await Application.Current.MainPage.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Checks fields in the order they appear on the form and stops at the first failure,
        /// scrolling that field into view and returning false. The optional fields are checked only
        /// when their setting enables them. Invoice addresses check the identity number for
        /// Personal, and the tax number and tax office for any other tab position. Every other
        /// address type checks the identity number.
        /// </summary>
        private async Task<bool> ValidateForm()
        {
            bool isValid = true;
            if (!await DescriptionEntry.NullOrEmptyValidatetion())
            {
                await MainScrollView.ScrollToAsync(DescriptionEntry.X, DescriptionEntry.Y, false);
                return false;
            }
            if (!await FirstNameEntry.NullOrEmptyValidatetion())
            {

                await MainScrollView.ScrollToAsync(FirstNameEntry.X, FirstNameEntry.Y, false);
                return false;
            }
            if (!await LastNameEntry.NullOrEmptyValidatetion())
            {

                await MainScrollView.ScrollToAsync(LastNameEntry.X, LastNameEntry.Y, false);
                return false;
            }
            if (!await EmailEntry.EmailValidation())
            {

                await MainScrollView.ScrollToAsync(EmailEntry.X, EmailEntry.Y, false);
                return false;
            }

            if (addressSettings.CompanyEnabled)
            {
                if (!await CompanyEntry.NullOrEmptyValidatetion())
                {

                    await MainScrollView.ScrollToAsync(CompanyEntry.X, CompanyEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.PhoneEnabled)
            {
                if (!await PhoneEntry.MinLengthValidation())
                {
                    await MainScrollView.ScrollToAsync(PhoneEntry.X, PhoneEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.FaxEnabled)
            {
                if (!await MobilePhoneEntry.MinLengthValidation())
                {

                    await MainScrollView.ScrollToAsync(MobilePhoneEntry.X, MobilePhoneEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.StreetAddressEnabled)
            {
                if (!await AddressEntry.NullOrEmptyValidatetion())
                {

                    await MainScrollView.ScrollToAsync(AddressEntry.X, AddressEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.StreetAddress2Enabled)
            {
                if (!await Address2Entry.NullOrEmptyValidatetion())
                {

                    await MainScrollView.ScrollToAsync(Address2Entry.X, Address2Entry.Y, false);
                    return false;
                }
            }


            // Any tab position other than Personal, not only Organization, goes through the tax
            // number and tax office checks.
            if (AddressType == AddressTypeEnum.Invoice)
            {
                if (CustomerTypeViewModel.PositionSelected == Convert.ToInt32(CustomerType.Personal))
                {
                    if (!await IdentityNumberEntry.MinLengthValidation())
                    {

                        await MainScrollView.ScrollToAsync(IdentityNumberEntry.X, IdentityNumberEntry.Y, false);
                        return false;
                    }

                }
                else
                {
                    if (!await TaxNumberEntry.MinLengthValidation())
                    {

                        await MainScrollView.ScrollToAsync(TaxNumberEntry.X, TaxNumberEntry.Y, false);
                        return false;
                    }

                    if (!await TaxRoomEntry.NullOrEmptyValidatetion())
                    {

                        await MainScrollView.ScrollToAsync(TaxRoomEntry.X, TaxRoomEntry.Y, false);
                        return false;
                    }
                }
            }
            else
            {
                if (!await IdentityNumberEntry.MinLengthValidation())
                {
                    await MainScrollView.ScrollToAsync(IdentityNumberEntry.X, IdentityNumberEntry.Y, false);
                    return false;
                }
            }


            // Country, state, county, district and postal code are checked only when enabled, even
            // though SetFormFields marks the country list required in all cases.
            if (addressSettings.CountryEnabled)
            {
                if (!await CountryEntry.NullOrEmptyValidatetion())
                {
                    await MainScrollView.ScrollToAsync(CountryEntry.X, CountryEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.StateProvinceEnabled)
            {
                if (!await StateEntry.NullOrEmptyValidatetion())
                {

                    await MainScrollView.ScrollToAsync(StateEntry.X, StateEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.CountyEnabled)
            {
                if (!await CountyEntry.NullOrEmptyValidatetion())
                {

                    await MainScrollView.ScrollToAsync(CountyEntry.X, CountyEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.DistrictEnabled)
            {
                if (!await DistrictEntry.NullOrEmptyValidatetion())
                {

                    await MainScrollView.ScrollToAsync(DistrictEntry.X, DistrictEntry.Y, false);
                    return false;
                }
            }

            if (addressSettings.ZipPostalCodeEnabled)
            {
                if (!await PostalCodeEntry.NullOrEmptyValidatetion())
                {
                    await MainScrollView.ScrollToAsync(PostalCodeEntry.X, PostalCodeEntry.Y, false);
                    return false;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Reloads the states for the newly selected country and passes the loaded address's state
        /// id along with it.
        /// </summary>
        private void OnCountryChanged(object sender, EventArgs e)
        {
            FillStates(CountryEntry.GetSelectedItemIdAsInt(), addressModel.StateProvinceId);
        }
    }
}
