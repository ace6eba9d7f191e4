/*
 * Runs a payment step inside a web view and turns what the web view loads, plus a server order
 * check, into app navigation. The constructor loads the given string either as inline HTML or as
 * an address, and keeps the order id and payment method in fields that the handlers read later.
 * webView_Navigating looks for error values in the query string, using a different rule for each
 * payment method, and cancels the load to open a result page. webView_Navigated opens the
 * completed-order page when the mobile return address loads without an error. CheckOrder, run by
 * the button, asks the server about the order and chooses the next page from its answer.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Valdelor.Etailer.Services.Constants;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecurePaymentWebViewPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and only read afterwards by the navigation handlers and
        /// CheckOrder.
        /// </summary>
        private string url, orderId, paymentMethod;
        public SecurePaymentWebViewPage(string _url,string _orderId,string _paymentMethod = "Payments.Default")
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            url = _url;
            orderId = _orderId;
            paymentMethod = _paymentMethod;
            // The check is case-sensitive and ignores only leading whitespace, so "<HTML>" or
            // "<!doctype html>" would be loaded as an address instead of as markup.
            if (url.TrimStart().StartsWith("<html>") || url.TrimStart().StartsWith("<!DOCTYPE html>"))
            {
                var source = new HtmlWebViewSource()
                {
                    Html = url,
                };
                webView.Source = source;
            }
            else
            {
                webView.Source = url;
            }
                if (url.StartsWith(ConstantHelper.RestUrl) || url.StartsWith(ConstantHelper.RestUrl.Replace("http", "https")))
                {
                    // Looks at the second-to-last character, so ".../pay/x" gives "/" and calls
                    // ChangeButtonStatus(false), while ".../pay/" gives "y" and calls
                    // ChangeButtonStatus(true).
                    if (!url.Substring(url.Length - 2, 1).Trim().Equals("/"))
                    {
                        ChangeButtonStatus(true);
                    }
                    else
                    {
                        ChangeButtonStatus(false);
                    }
                }
        }
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Yielding first lets OnAppearing return before the preference is read and the stack
            // may be popped.
            await Task.Yield();
            // When the basket was refreshed elsewhere, this payment can no longer go on, so the
            // user is warned and sent back to the root page.
            if (Utils.GetBoolPreferences(keyBasketHasBeenRefreshed))
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BasketHasBeenRefreshedPleaseRetryAgain"), ToastNotificationType.Warning, 5);
                Navigation.PopToRootAsync();
            }
        }
        private void ChangeButtonStatus(bool isSuccess)
        {
         
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            CheckOrder();
        }
        /// <summary>
        /// async void, so a failed call or a bad cast here cannot be caught by the button handler
        /// that calls it.
        /// </summary>
        public async void CheckOrder()
        {
            var checkOrderResponse = await WebApiService.CheckOrder(orderId);
            if (checkOrderResponse.IsSucceed)
            {
                // The cast relies on Data holding a CheckOrderResponseModel whenever IsSucceed is
                // true.
                var checkOrderResult = (CheckOrderResponseModel)checkOrderResponse.Data;
                if (checkOrderResult.OrderCreated)
                {                    
                    await Shell.Current.Navigation.PushAsync(new OrderCompletedPage(orderId));            
                }
                else if (!string.IsNullOrEmpty(checkOrderResult.ResponseInfo.Message))
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), checkOrderResult.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                }
            }
            else
            {
                await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                // Removing this page after the push means Back from the payment methods page does
                // not come back to this web view.
                Navigation.RemovePage(this);
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware Back button, so the only ways out are the
            // navigation paths in this class.
            return true;
        }       

        private async void webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (paymentMethod == PaymentMethodModel.Default)
            {            
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = true;
                });
            }
            // "haserror" also contains "error", so for the Default method both kinds of address
            // take this branch. The URL is lowercased before parsing, so the error value handed to
            // the result page is lowercase too.
            if (e.Url.ToLowerInvariant().Contains("error") && paymentMethod == PaymentMethodModel.Default)
            {
                var checkUri = new Uri(e.Url.ToLowerInvariant());
                string error = System.Web.HttpUtility.ParseQueryString(checkUri.Query).Get("error");
                e.Cancel = true;
                await Shell.Current.Navigation.PushAsync(new CreditCardResultPage(error,orderId,true));
            }
            else if (e.Url.ToLowerInvariant().Contains("haserror") && paymentMethod == Valdelor.Etailer.Models.PaymentMethodModel.MultiNetCartType)
            {
                // Here the URL keeps its original case, so resultMessage is passed on exactly as
                // it was sent.
                var checkUri = new Uri(e.Url);
                string hasError = System.Web.HttpUtility.ParseQueryString(checkUri.Query).Get("haserror");
                string resultMessage = System.Web.HttpUtility.ParseQueryString(checkUri.Query).Get("resultMessage");
                // The load is cancelled only for "true". For "false", or for a value that does not
                // parse, navigation goes on, and this path does not stop the spinner.
                if (bool.TryParse(hasError,out bool isError))
                {
                    if (isError)
                    {
                        e.Cancel = true;
                        await Shell.Current.Navigation.PushAsync(new CreditCardResultPage(orderId, isError, resultMessage, true));
                    }
                }
            }
            else
            {
                // Every other navigation stops the spinner that the Default branch above started.
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });
            }
        }

        private async void webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // A successful return is recognized only by this path appearing with no "error"
            // anywhere in the URL, in any letter case.
            if (e.Url.ToLowerInvariant().Contains("checkoutreturnformobile") && !e.Url.ToLowerInvariant().Contains("error"))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = true;
                });
                await Shell.Current.Navigation.PushAsync(new OrderCompletedPage(orderId));
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    indicator.IsRunning = false;
                });
            }
        }
    }
}
