/*
 * Builds a contact page that shows a customer-service phone number and mail link, and a list of
 * delivery zones loaded from the web API. The constructor starts the zone load without waiting for
 * it. The loaded list is reordered in place, wrapped in a DeliveryZoneViewModel and set as the
 * BindingContext; a failed load binds an empty list instead. Tapping a zone, or its location or
 * phone icon, either moves the map to the zone and pins it inside a popup, or asks for
 * confirmation and dials the zone's phone after a short delay. All map handlers share the one map,
 * whose pins are cleared before each new pin is added.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactFormPage : ContentPage
    {
        /// <summary>
        /// Replaced on every load and mirrored into BindingContext; after a failed load it holds an
        /// empty zone list rather than null.
        /// </summary>
        private DeliveryZoneViewModel ViewModel;
        public ContactFormPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("ContactForm");

            // A null or empty configured number hides the whole phone row, so
            // PhoneTapGestureRecognizer_Tapped can only be reached when a number exists.
            if (string.IsNullOrEmpty(ConstantHelper.CustomerServicePhone))
            {
                CustomerContactPhoneContainer.IsVisible = false;
            }
            else
            {
                CustomerContactPhoneContainer.IsVisible = true;
                CustomerContactPhone.Text = ConstantHelper.CustomerServicePhone;
            }
            // GetDeliveryZones is async void and returns at its first await, so the constructor
            // finishes and the page can appear before any zones arrive.
            GetDeliveryZones();
        }

        /// <summary>
        /// Wraps the load with the activity indicator, setting it on the main thread before and
        /// after the awaited call.
        /// </summary>
        private async void GetDeliveryZones()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await GetDeliveryZonesAsync();

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        /// <summary>
        /// On success the list is reordered and bound; on failure an empty list is bound so the
        /// view still has a context, and an alert shows the response message only when ShowError is
        /// set.
        /// </summary>
        private async Task GetDeliveryZonesAsync()
        {
            var response = await WebApiService.GetDeliveryZones();
            if (response.IsSucceed)
            {
                // The cast expects Data to be a List<DeliveryZoneModel>; any other runtime type
                // throws InvalidCastException here.
                var Data = (System.Collections.Generic.List<Models.DeliveryZoneModel>)response.Data;
                // Reordering happens before the view model is built, so the bound list already has
                // its final order.
                ReorderZoneList(Data); 
                ViewModel = new DeliveryZoneViewModel(Data);
                BindingContext = ViewModel;

            }
            else
            {
                ViewModel = new DeliveryZoneViewModel(new System.Collections.Generic.List<Models.DeliveryZoneModel>());
                BindingContext = ViewModel;

                if (response.ShowError)
                {
                    await DisplayAlert(
                        LocalizationHelper.GetString("Info"),
                        response.Message,
                        LocalizationHelper.GetString("Ok"));
                }
            }
        }

        /// <summary>
        /// Mutates the list in place. Example: ids [5, 8, 3] with stored zone id 3 become [3, 5, 8]
        /// with zone 3 marked IsCurrentZone; if the marketplace id is 8 and MarketPlaceIsShow is
        /// false, the result is [3, 5]. Only the first matching zone is moved.
        /// </summary>
        private void ReorderZoneList(System.Collections.Generic.List<Models.DeliveryZoneModel> zoneList)
        {
            int CurrentSelectedZoneId = Utils.GetIntPreferences(Constants.keyDeliveryZoneId);
            var selectedCity = zoneList.Where(c => c.Id == CurrentSelectedZoneId)
                .FirstOrDefault();
            if (selectedCity != null)
            {
                zoneList.Remove(selectedCity);
                selectedCity.IsCurrentZone = true;
                zoneList.Insert(0, selectedCity);
            }


            // Runs after the current-zone move, so a hidden marketplace is removed even when it is
            // the current zone.
            var marketPlace = zoneList.Where(c => c.Id == ConstantHelper.MarketPlaceId)
                .FirstOrDefault();
            if (marketPlace != null)
            {
                if (!ConstantHelper.MarketPlaceIsShow)
                {
                    zoneList.Remove(marketPlace);
                }
            }
        }

        /// <summary>
        /// Every exception from the dialer is caught, so a failed dial changes nothing on the page
        /// and reports nothing to the user.
        /// </summary>
        public void PlacePhoneCall(string number)
        {
            try
            {
                PhoneDialer.Open(number);
            }
            catch (ArgumentNullException)
            {
                // Number was null or white space
            }
            catch (FeatureNotSupportedException)
            {
                // Phone Dialer is not supported on this device.
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        /// <summary>
        /// Acts only in single-selection mode. Clearing SelectedItem afterwards lets the same row
        /// be tapped again; the event that clearing raises has no current selection, so row_item is
        /// null and nothing happens.
        /// </summary>
        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var row_item = e.CurrentSelection.FirstOrDefault() as Models.DeliveryZoneModel;

            if (list_zoneInfo.SelectionMode == SelectionMode.Single)
            {
                if (row_item != null)
                {
                    ShowDetailPopUp(row_item);
                    list_zoneInfo.SelectedItem = null;
                }
            }
        }

        private void ClosePopup_Clicked(object sender, EventArgs e)
        {
            HideDetailPopUp();
        }

        /// <summary>
        /// PinSelectedItem decides whether the zone gets the map popup or a call prompt.
        /// </summary>
        private void ShowDetailPopUp(Models.DeliveryZoneModel selectedItem)
        {
            PinSelectedItem(selectedItem);
        }

        /// <summary>
        /// Only hides the popup; the pin stays on the map until the next zone clears it.
        /// </summary>
        private void HideDetailPopUp()
        {
            ZoneDetailPopUpView.IsVisible = false;
        }

        /// <summary>
        /// Waits delay milliseconds, clears the list selection, then dials. Every caller in this
        /// page passes 175.
        /// </summary>
        public async Task DelayedActionAsync(int delay, string phone)
        {
            await Task.Delay(delay);
            list_zoneInfo.SelectedItem = null;
            PlacePhoneCall(phone);
        }

        /// <summary>
        /// Registered users get a prefilled mail to the customer-service address; anyone else gets
        /// a login-required toast instead.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (UserHelper.GetInstance.IsRegister)
            {
                string subject = LocalizationHelper.GetString("CustomerServiceInfoMailSubject");
                string name = LocalizationHelper.GetString("UserName") + ": " + UserHelper.GetInstance.GetFullName();
                string email = LocalizationHelper.GetString("Email") + ": " + UserHelper.GetInstance.GetUserEmail();
                string phoneMobile = LocalizationHelper.GetString("MobilePhone") + ": " + UserHelper.GetInstance.GetUserMobilePhone();
                string phone = LocalizationHelper.GetString("Phone") + ": " + UserHelper.GetInstance.GetUserPhone();
                string customerId = LocalizationHelper.GetString("CustomerId") + ": " + UserHelper.GetInstance.GetUserCustomerId();
                string deviceManufacturer = LocalizationHelper.GetString("DeviceManufacturer") + ": " + DeviceInfo.Manufacturer;
                string deviceModel = LocalizationHelper.GetString("DeviceModel") + ": " + DeviceInfo.Model;
                string deviceOS = LocalizationHelper.GetString("DeviceOS") + ": " + DeviceInfo.Platform.ToString();
                string deviceOSVersion = LocalizationHelper.GetString("DeviceOSVersion") + ": " + DeviceInfo.VersionString;
                string appVersion = LocalizationHelper.GetString("AppVersion") + ": V:" + VersionTracking.CurrentVersion + " B:" + VersionTracking.CurrentBuild;

                // Ten line breaks come first, so the labelled user and device details start on the
                // eleventh line of the body, one field per line.
                string body = "\n\n\n\n\n\n\n\n\n\n" + name + "\n" + email + "\n" + phoneMobile + "\n" + phone + "\n" + customerId + "\n"
                    + deviceManufacturer + "\n" + deviceModel + "\n" + deviceOS + "\n" + deviceOSVersion + "\n" + appVersion;

                await Utils.SendEmail(subject, body, new System.Collections.Generic.List<string> { ConstantHelper.CustomerServiceInfoMail });
            }
            else
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("LoginRequired"),  ToastNotificationType.Info, 2, null, true);
            }
        }

        /// <summary>
        /// A latitude or longitude of exactly 0 counts as having no location. Example: (0, 12.5)
        /// skips the map and falls through to the phone branch; if the phone is also empty, nothing
        /// happens.
        /// </summary>
        public async void PinSelectedItem(Models.DeliveryZoneModel selectedItem)
        {
            if (selectedItem.Latitude != 0 && selectedItem.Longitude != 0)
            {
                ZoneNameInPopUp.Text = selectedItem.Name;
                var position = new Position(selectedItem.Latitude, selectedItem.Longitude);
                // The visible region spans 0.01 degrees of latitude and of longitude around the
                // zone.
                MapSpan mapSpan = new MapSpan(position, 0.01, 0.01);
                map.MoveToRegion(mapSpan);

                var pin = new Pin
                {
                    Label = App.AppCustomer.ToString(),
                    Address = selectedItem.Name,
                    Type = PinType.Place,
                    Position = position
                };
                // Pins from earlier zones are removed, so only the selected zone is pinned.
                map.Pins.Clear();
                map.Pins.Add(pin);
                ZoneDetailPopUpView.IsVisible = true;
            }
            else if (!string.IsNullOrEmpty(selectedItem.Phone))
            {
                // The dialog title is the number itself; the call goes ahead only if the user
                // picks the Ok button.
                bool answer = await DisplayAlert(
                    selectedItem.Phone,
                    LocalizationHelper.GetString("AreYouSureToCall"),
                    LocalizationHelper.GetString("Ok"),
                    LocalizationHelper.GetString("Cancel"));
                if (answer)
                {
                    // The delayed call is queued on the main thread, and the handler does not wait
                    // for it.
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedActionAsync(175, selectedItem.Phone);
                    });
                }
            }
        }

        /// <summary>
        /// Same confirm-then-dial flow as the zone phone, using the configured customer-service
        /// number.
        /// </summary>
        private async void PhoneTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(
                    ConstantHelper.CustomerServicePhone,
                    LocalizationHelper.GetString("AreYouSureToCall"),
                    LocalizationHelper.GetString("Ok"),
                    LocalizationHelper.GetString("Cancel"));
            if (answer)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(175, ConstantHelper.CustomerServicePhone);
                });
            }
        }

        /// <summary>
        /// Repeats the map branch of PinSelectedItem for the tapped icon's zone but has no phone
        /// fallback, so a zone without coordinates ignores the tap. The sender's BindingContext
        /// must be a DeliveryZoneModel or the cast throws.
        /// </summary>
        private async void OnLocationImageTapped(object sender, EventArgs e)
        {
            Models.DeliveryZoneModel selectedItem = (Models.DeliveryZoneModel)((Image)sender).BindingContext;
            if (selectedItem.Latitude != 0 && selectedItem.Longitude != 0)
            {
                ZoneNameInPopUp.Text = selectedItem.Name;
                var position = new Position(selectedItem.Latitude, selectedItem.Longitude);
                MapSpan mapSpan = new MapSpan(position, 0.01, 0.01);
                map.MoveToRegion(mapSpan);

                var pin = new Pin
                {
                    Label =  App.AppCustomer.ToString(),
                    Address = selectedItem.Name,
                    Type = PinType.Place,
                    Position = position
                };
                // Clearing first keeps only the tapped zone pinned, matching PinSelectedItem.
                map.Pins.Clear();
                map.Pins.Add(pin);
                ZoneDetailPopUpView.IsVisible = true;
            }
        }

        /// <summary>
        /// The zone comes from the tapped image's BindingContext; an empty phone makes the tap a
        /// no-op.
        /// </summary>
        private async void OnPhoneImageTapped(object sender, EventArgs e)
        {
            var tappedImage = (Image)sender;
            Models.DeliveryZoneModel selectedItem = (Models.DeliveryZoneModel)tappedImage.BindingContext;
            if (!string.IsNullOrEmpty(selectedItem.Phone))
            {
                bool answer = await DisplayAlert(
                    selectedItem.Phone,
                    LocalizationHelper.GetString("AreYouSureToCall"),
                    LocalizationHelper.GetString("Ok"),
                    LocalizationHelper.GetString("Cancel"));
                if (answer)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedActionAsync(175, selectedItem.Phone);
                    });
                }
            }
        }

        /// <summary>
        /// Same as OnPhoneImageTapped, but the sender is the phone Label; the local name aside, the
        /// cast is to Label.
        /// </summary>
        private async void OnPhoneLabelTapped(object sender, EventArgs e)
        {
            var tappedImage = (Label)sender;
            Models.DeliveryZoneModel selectedItem = (Models.DeliveryZoneModel)tappedImage.BindingContext;
            if (!string.IsNullOrEmpty(selectedItem.Phone))
            {
                bool answer = await DisplayAlert(
                    selectedItem.Phone,
                    LocalizationHelper.GetString("AreYouSureToCall"),
                    LocalizationHelper.GetString("Ok"),
                    LocalizationHelper.GetString("Cancel"));
                if (answer)
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedActionAsync(175, selectedItem.Phone);
                    });
                }
            }
        }
    }
}
