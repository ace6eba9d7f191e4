/*
 * Shows the user's previous orders in a grouped list, fetching them from the web API both when the
 * page is built and each time it appears. Each fetch spins the activity indicator around the
 * awaited request and, on success, binds a view model built from the returned orders. Tapping an
 * order opens that order's detail page.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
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
    public partial class OrdersPage : ContentPage
    {
        bool FirstLoad = true;
        private GroupedOrderListViewModel ViewModel;

        public OrdersPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("PreviousOrders");
            GetOrders();
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(Title, typeof(OrdersPage).Name);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetOrders();
        }

        /// <summary>
        /// Being async void, the constructor and OnAppearing start this without waiting, and the
        /// indicator is switched on the main thread before and after the fetch.
        /// </summary>
        private async void GetOrders()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            await GetOrdersAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        private async Task GetOrdersAsync()
        {
            var response = await WebApiService.GetOrders();
            if (response.IsSucceed)
            {
                // The response data must be a List<OrderListModel>, or this cast throws.
                var orders = (List<OrderListModel>)response.Data;
                ViewModel = new GroupedOrderListViewModel(orders);
                BindingContext = ViewModel;
            }
            else
            {
                // On failure the field gets an empty model, but BindingContext keeps whatever was
                // bound before; an alert appears only when the response asks for it.
                ViewModel = new GroupedOrderListViewModel(new List<OrderListModel>());
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OrderListModel orderListModel = (OrderListModel)list_shopping_list.SelectedItem;
            // Clearing SelectedItem later raises this handler again with a null item, which this
            // check ignores.
            if (list_shopping_list.SelectionMode == SelectionMode.Single && orderListModel != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, orderListModel);
                });
            }
        }

        /// <summary>
        /// After the delay (150 ms from the selection handler), the selection is cleared so the
        /// same order can be tapped again on return, then the detail page is opened with the order
        /// Id as a string.
        /// </summary>
        public async Task DelayedActionAsync(int delay, OrderListModel selectedItem)
        {
            await Task.Delay(delay);
            list_shopping_list.SelectedItem = null;
            await Navigation.PushAsync(new OrderDetailPage(selectedItem.Id.ToString()));
        }
    }
}
