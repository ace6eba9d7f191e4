/*
 * A modal page shown while a card payment is pending, which asks the web API whether the order
 * behind the stored order number was created. The check runs at once when the constructor gets a
 * non-empty number, or else when a "CheckOrder" message arrives; the subscription is removed
 * before each check, so later messages start no further check. On the result the page leaves the
 * modal and shows an order-completed page or a credit card result page. It uses Shell navigation
 * when Shell is present and replaces the main page otherwise, then clears the stored number.
 */
using Lottie.Forms;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WaitingForPaymentPage : ContentPage
    {
        public WaitingForPaymentPage(string GarantiOrderNumber = "")
        {
            InitializeComponent();
             NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);
            HandleOrderResult();

            // The argument only decides whether to check now; the number actually checked is read
            // from preferences inside CheckOrderAsync.
            if (!string.IsNullOrEmpty(GarantiOrderNumber))
                CheckOrderAsync();
        }


        void HandleOrderResult()
        {
            MessagingCenter.Subscribe<object>(this, "CheckOrder",
                (o) =>
                {
                    // Unsubscribing first means a second message cannot start a parallel check
                    // while this one awaits the API.
                    MessagingCenter.Unsubscribe<object>(this, "CheckOrder");
                    CheckOrderAsync();
                });
        }

        async void btnClose_Clicked(object sender, EventArgs eventArgs)
        {
            // Closing drops the subscription so a later message cannot run a check and navigate
            // for a page already gone.
            MessagingCenter.Unsubscribe<object>(this, "CheckOrder");
            if (Shell.Current != null)
                await Shell.Current.Navigation.PopModalAsync();
            else
                Utils.StartAppShell();
        }

        public async Task CheckOrderAsync()
        {
            MessagingCenter.Unsubscribe<object>(this, "CheckOrder");
            string orderNo = Utils.GetStringPreferences(Constants.GarantiOrderNumber);
            TaskResponse CheckOrderResult = await WebApiService.CheckOrder(orderNo);

            if (CheckOrderResult.IsSucceed)
            {
                CheckOrderResponseModel checkOrderModel = (CheckOrderResponseModel)CheckOrderResult.Data;
                if (checkOrderModel.OrderCreated == true)
                {
                    if (Shell.Current != null)
                    {
                        // This modal is popped first: a page pushed while it is shown would land
                        // above it as another modal, and the pop would take that page instead.
                        await Shell.Current.Navigation.PopModalAsync();
                        await Shell.Current.Navigation.PushAsync(new OrderCompletedPage(orderNo));
                    }
                    else
                        Application.Current.MainPage = new NavigationPage(new OrderCompletedPage(orderNo));
                }
                else
                {
                    // An empty or null message skips the alert and goes straight to the result
                    // page.
                    if (!string.IsNullOrEmpty(checkOrderModel.ResponseInfo.Message))
                        await DisplayAlert(LocalizationHelper.GetString("Info"), checkOrderModel.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                    if (Shell.Current == null)
                        Application.Current.MainPage = new NavigationPage(new CreditCardResultPage("2", orderNo));
                    else
                    {
                        await Shell.Current.Navigation.PopModalAsync();
                        // Only the Shell path passes true as the third argument.
                        await Shell.Current.Navigation.PushAsync(new CreditCardResultPage("2", orderNo, true));
                    }
                }
            }
            else
            {
                if (Shell.Current == null)
                    Application.Current.MainPage = new NavigationPage(new CreditCardResultPage("2", orderNo));
                else
                {
                    await Shell.Current.Navigation.PopModalAsync();
                    await Shell.Current.Navigation.PushAsync(new CreditCardResultPage("2", orderNo, true));
                }
            }

            // Runs after every branch has navigated, so the stored number is cleared whatever the
            // outcome.
            await Utils.SaveStringPreferences(Constants.GarantiOrderNumber, string.Empty);
        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, leaving only the close button or a
            // check result to leave the page.
            return true;
        }
    }
}
