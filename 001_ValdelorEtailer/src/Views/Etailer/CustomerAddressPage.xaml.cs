/*
 * Shows the customer's saved addresses. They are loaded from the web API when the page is built,
 * and loaded again after a delete or when the add/edit page sends a refresh message. Each load
 * runs the API call off the UI thread. Back on the main thread it reformats the address fields and
 * binds a new AddressViewModel. Before opening the add/edit page, the page subscribes again to
 * "AddressListNeedsToBeRefreshed", so a true payload from that page triggers a reload.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerAddressPage : ContentPage
    {
        /// <summary>
        /// Replaced on every load, including failed ones, and null until the first load finishes.
        /// </summary>
        private AddressViewModel ViewModel = null;
        public CustomerAddressPage()
        {
            InitializeComponent();
            this.Title = string.Empty;
            NavigationPage.SetBackButtonTitle(this, "");
            // Starts the load without awaiting it, because constructors cannot await.
            GetCustomerAddresses();
        }
        private async void GetCustomerAddresses()
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });

            // Yielding and then waiting lets the constructor return, so the page can appear before
            // the API call starts.
            await Task.Yield();
            await Task.Delay(200);

            await GetCustomerAddressesAsync();

            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }

        private async Task GetCustomerAddressesAsync()
        {
            await Task.Run(async () =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    indicator.IsRunning = true;
                });

                var response = await WebApiService.GetCustomerAddresses();

                // The Task.Run body runs on a pool thread, so the model edits and the binding are
                // sent back to the main thread.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (response.IsSucceed)
                    {
                        // On success, Data must be a List<AddressModel>, or this cast throws.
                        List<AddressModel> data = (List<AddressModel>)response.Data;

                        // Format adres
                        foreach (var item in data)
                        {
                            // Address2 is appended with no separator, so "Main St" and "No 5"
                            // become "Main StNo 5".
                            item.Address1 += item.Address2;
                            if (!String.IsNullOrEmpty(item.CountyName))
                            {
                                // With district "Center" and county "North" this gives
                                // "Center/North". A null or empty county leaves the district
                                // unchanged.
                                item.DistrictName = item.DistrictName + "/" + item.CountyName;
                            }
                            
                        }

                        ViewModel = new AddressViewModel(data);
                        BindingContext = ViewModel;
                    }
                    else
                    {
                        // Binding an empty list on failure keeps addresses from an earlier load
                        // off the screen.
                        ViewModel = new AddressViewModel(new List<AddressModel>());
                        BindingContext = ViewModel;
                        if (response.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                        }
                    }

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        indicator.IsRunning = false;
                    });
                });
            });
        }
        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (AddressModel)lstAdressView.SelectedItem;

            if (lstAdressView.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }
        
        public async Task DelayedActionAsync(int delay, AddressModel selectedItem)
        {
            await Task.Delay(delay);
            // Clearing the selection raises SelectionChanged again with a null item, which the
            // null check ignores. It also lets the same address be tapped again later.
            lstAdressView.SelectedItem = null;
            HandleAddressListNeedsToBeRefreshed();
            await Shell.Current.Navigation.PushAsync(new AddCustomerAddressPage(selectedItem.Id, AddressTypeEnum.None));
        }

        public void HandleAddressListNeedsToBeRefreshed()
        {
            // Removing the handler first keeps repeated visits to the add/edit page from stacking
            // handlers, so one message causes one reload.
            MessagingCenter.Unsubscribe<AddCustomerAddressPage, Boolean>(this, "AddressListNeedsToBeRefreshed");
            MessagingCenter.Subscribe<AddCustomerAddressPage, Boolean>(this, "AddressListNeedsToBeRefreshed", (MessagingCenterSender, arg) =>
            {
                if (arg)
                {
                    GetCustomerAddresses();
                }
            });
        }
        private async void btnAdd_Clicked(object sender, EventArgs e)
        {
            HandleAddressListNeedsToBeRefreshed();
            // Passes 0 as the Id, where the edit path passes the tapped address's Id.
            await Shell.Current.Navigation.PushAsync(new AddCustomerAddressPage(0, AddressTypeEnum.None));
        }
        private async void RemoveAddressButton_Clicked(object sender, EventArgs e)
        {
            var response = await DisplayAlert(LocalizationHelper.GetString("DeletingAddressItemAlertTitle"), LocalizationHelper.GetString("AreYouSureToDelete"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));
            if (response)
            {
                // The ImageButton's BindingContext is the address row it sits in.
                AddressModel data = (AddressModel)((ImageButton)sender).BindingContext;
                TaskResponse removeResponse = await WebApiService.RemoveCustomerAddresses(data.Id);
                if (removeResponse.IsSucceed)
                {
                    GetCustomerAddresses();
                }
                else if (removeResponse.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), removeResponse.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }
    }
}
