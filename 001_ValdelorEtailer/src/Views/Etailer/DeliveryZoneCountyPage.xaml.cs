/*
 * Lists the delivery counties of the state passed in from the previous page and lets the user pick
 * one. The constructor starts loading without waiting, showing the busy indicator until the web
 * API request ends. The result becomes the page's binding context, or an empty list if the request
 * fails. Picking a county stores its id and name in preferences, then clears the selection and
 * opens the district page for it.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryZoneCountyPage : ContentPage
    {
        BaseItemViewModel ViewModel;
        BaseItemModel selectedState;

        public DeliveryZoneCountyPage(BaseItemModel selectedItem)
        {
            InitializeComponent();
            selectedState = selectedItem;
            NavigationPage.SetBackButtonTitle(this, "");
            this.Title = LocalizationHelper.GetString("DeliveryZoneCounty");
            this.NavigationPageCustomTitle.Text = LocalizationHelper.GetString("DeliveryZoneCounty");
            this.ShellCustomTitle.Text = LocalizationHelper.GetString("DeliveryZoneCounty");
            // Not awaited, so the constructor returns before the counties arrive and the page has
            // no binding context until the request finishes.
            GetCounties();
        }

        private async void GetCounties()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            await GetCountiesAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }
        private async Task GetCountiesAsync()
        {
            // Requests counties of the selected state for the delivery address type only.
            var response = await WebApiService.GetCounties(selectedState.Id, AddressTypeEnum.Delivery, false);
            if (response.IsSucceed)
            {
                List<BaseItemModel> stateList = (List<BaseItemModel>)response.Data;
                ViewModel = new BaseItemViewModel(stateList);
                BindingContext = ViewModel;
            }
            else
            {
                // On failure an empty list is still bound. The alert appears only when the
                // response sets ShowError.
                ViewModel = new BaseItemViewModel(new List<BaseItemModel>());
                BindingContext = ViewModel;
                if (response.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BaseItemModel selectedItem = (BaseItemModel)listView.SelectedItem;

            if (listView.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                // Both saves finish before navigation is scheduled, so the stored county is in
                // place when the district page opens.
                await Utils.SaveIntPreferences(Constants.keyUserCountyTemp, selectedItem.Id);
                await Utils.SaveStringPreferences(Constants.keyUserCountyNameTemp, selectedItem.Name);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }

        public async Task DelayedActionAsync(int delay, BaseItemModel selectedItem)
        {
            await Task.Delay(delay);
            // Clearing the selection raises the selection-changed handler again with a null item,
            // which its null check skips.
            listView.SelectedItem = null;
            await Navigation.PushAsync(new DeliveryZoneDistrictPage(selectedItem));
        }
    }
}
