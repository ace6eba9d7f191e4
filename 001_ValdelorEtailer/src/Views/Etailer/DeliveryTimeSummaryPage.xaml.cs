/*
 * Shows delivery days with their hour slots during checkout or, when built with
 * onlyShowCapacities, just displays zone capacities. On each appearance the page either returns to
 * the root because a stored preference says the basket was refreshed, or fetches delivery times
 * from the web API, tags every hour with its day's id and binds the days to a
 * DeliveryTimeViewModel. Picking a day rebuilds the HourViewModel bound to the hours list, and
 * picking an hour saves it and, when the server answers with code 1, opens the payment methods
 * page. The hours list's IsEnabled flag blocks a second hour selection while a save is pending.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Views.Etailer;
using Valdelor.Etailer.Views.Partial;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeliveryTimeSummaryPage : ContentPage
    {
        private bool FirstLoad = true;
        private DeliveryTimesResponseModel deliveryTimes;
        /// <summary>
        /// When true, the header is hidden and hour taps do nothing, so the page only displays
        /// data.
        /// </summary>
        private bool OnlyShowCapacities;
        /// <summary>
        /// Starts with an empty list so SetCurrentHourList has a view model to update before the
        /// first response arrives.
        /// </summary>
        private DeliveryTimeViewModel ViewModel = new DeliveryTimeViewModel(new List<TimeModel>());
        private HourViewModel selectedHourViewModel = new HourViewModel(new List<HourModel>());

        public DeliveryTimeSummaryPage(bool onlyShowCapacities = false)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("ZoneCapacity");
            OnlyShowCapacities = onlyShowCapacities;
            HeaderLayout.IsVisible = !onlyShowCapacities;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            // Yielding lets OnAppearing return to its caller before the preference check and the
            // fetch run.
            await Task.Yield();
            // Capacity-only mode skips the refresh check because it never saves a delivery time.
            if (Utils.GetBoolPreferences(Constants.keyBasketHasBeenRefreshed) && !OnlyShowCapacities)
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BasketHasBeenRefreshedPleaseRetryAgain"), ToastNotificationType.Warning, 5, null, true);
                Navigation.PopToRootAsync();
            }
            else
            {
                await Task.Delay(200);
                GetDeliveryTimes();
            }
            // Runs on both branches, so coming back to the page re-enables hour taps left disabled
            // by an accepted selection.
            SetListEnable(true);
        }

        private async void GetDeliveryTimes()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            await GetDeliveryTimesAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async Task GetDeliveryTimesAsync()
        {
            // The request runs on a thread-pool task, and its result is handled inside
            // BeginInvokeOnMainThread because that code sets bindings and shows alerts.
            await Task.Run(async () =>
            {
                var response = await WebApiService.GetDeliveryTimes();
                Device.BeginInvokeOnMainThread(async () =>
                {
                    if (response.IsSucceed)
                    {
                        deliveryTimes = (DeliveryTimesResponseModel)response.Data;
                        foreach (TimeModel time in deliveryTimes.Times)
                        {
                            if (time.Hours == null)
                            {
                                continue;
                            }
                            foreach (HourModel hour in time.Hours)
                            {
                                // Copying the day's id onto each hour lets SelectDeliveryTime send
                                // both ids from the tapped hour alone.
                                hour.TimeId = time.Id;
                            }
                        }

                        ViewModel = new DeliveryTimeViewModel(deliveryTimes.Times);
                        BindingContext = ViewModel;

                        // The first day is preselected, so with three days the hours of Times[0]
                        // are shown. With no days the hours list keeps its previous context.
                        if (deliveryTimes.Times.Count > 0)
                        {
                            SetCurrentHourList(deliveryTimes.Times[0]);
                        }
                    }
                    else
                    {
                        // The new empty view model is not assigned to BindingContext, so the page
                        // keeps whatever it was bound to before.
                        ViewModel = new DeliveryTimeViewModel(new List<TimeModel>());
                        if (response.ShowError)
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                        }
                    }
                });
            });
        }

        private async void SetListEnable(bool value)
        {
            HoursList.IsEnabled = value;
        }

        private bool IsListEnable()
        {
            return HoursList.IsEnabled;
        }

        private async void SelectDeliveryTime(object sender, EventArgs e)
        {
            // A tap while a save is pending is ignored, because the list was disabled when that
            // save began.
            if (!OnlyShowCapacities && IsListEnable())
            {
                SetListEnable(false);
                var frame = (Frame)sender;
                HourModel selectedHour = (HourModel)frame.BindingContext;
                selectedHourViewModel.UpdateSelection(selectedHour);
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = true;
                });
                var response = await WebApiService.SaveDeliveryTime(selectedHour.TimeId, selectedHour.Id);
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });
                if (response.IsSucceed)
                {
                    var data = (ResponseInfoModel)response.Data;
                    // Only code 1 counts as accepted. Any other code shows the server's message
                    // and re-enables the list.
                    if (data.Code == 1)
                    {
                        await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                    }
                    else
                    {
                        await DisplayAlert(LocalizationHelper.GetString("Info"), data.Message, LocalizationHelper.GetString("Ok"));
                        SetListEnable(true);
                    }
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    SetListEnable(true);
                }
            }
        }

        private void SelectDeliveryDay(object sender, EventArgs e)
        {
            // The sender must be a PancakeView whose BindingContext is a TimeModel, otherwise the
            // casts throw.
            PancakeView day = (PancakeView)sender;
            TimeModel selectedDay = (TimeModel)day.BindingContext;
            SetCurrentHourList(selectedDay);
        }

        private void SetCurrentHourList(TimeModel selectedTime)
        {
            ViewModel.UpdateTimeSelection(selectedTime.Id);
            // A day without hours gets an empty model, so the list is cleared instead of still
            // showing the previous day's hours.
            if (selectedTime.Hours != null)
            {
                selectedHourViewModel = new HourViewModel(selectedTime.Hours);
            }
            else
            {
                selectedHourViewModel = new HourViewModel(new List<HourModel>());
            }
            // Only the hours list's context is replaced, so the day list keeps its binding to
            // ViewModel.
            HoursList.BindingContext = selectedHourViewModel;
        }
    }
}
