/*
 * Loads the available payment methods from the web API, lists them, and sends a tapped method
 * either to its own entry page or straight to being saved. OnAppearing pops back to the root page
 * when the basket-refreshed preference is set. Otherwise it loads the methods. In both cases it
 * then re-enables the list. A selection disables the list so that only one tap is handled, then
 * picks an action by method type after a short delay. Two flags record which kind of sub-page was
 * opened, so OnDisappearing clears only the other kind of stored card info; both flags are reset
 * on every disappearance.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using Valdelor.Etailer.Views.Etailer.Modals;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutPaymentMethodsPage : ContentPage
    {
        PaymentMethodViewModel ViewModel;
        PaymentMethodResponseModel paymentResponseModel;
        /// <summary>
        /// Set just before a sub-page is pushed and read by OnDisappearing. A MasterPass or
        /// directly saved method sets neither flag, so leaving the page then clears both kinds of
        /// card info.
        /// </summary>
        bool OnlinePaymentPageOpened = false;
        bool PromotionPaymentPageOpened = false;
        public CheckoutPaymentMethodsPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");
            Title = LocalizationHelper.GetString("CheckoutPaymentMethods");

            // Resets the shared promotion card fields each time a new page instance is built.
            PromotionCardModel.CellPhone = "";
            PromotionCardModel.Code      = "";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
           // Yielding lets OnAppearing return to its caller before the checks below run.
           await Task.Yield();

            if (Utils.GetBoolPreferences(Constants.keyBasketHasBeenRefreshed))
            {
                Helpers.Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BasketHasBeenRefreshedPleaseRetryAgain"), ToastNotificationType.Warning, 5);
                // The pop is not awaited, so the code goes on to re-enable the list while
                // navigation is still running.
                _ = Navigation.PopToRootAsync();
            }
            else
            {
                await Task.Delay(100);
                GetPaymentMethods();
            }
            // GetPaymentMethods is async void and is not awaited, so the list is enabled before
            // loading finishes.
            SetListEnable(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (OnlinePaymentPageOpened)
            {
                PaymentMethodHelper.ClearPromotionCardInfo();
            }
            else if (PromotionPaymentPageOpened)
            {
                PaymentMethodHelper.ClearCreditCardInfo();
            }
            else
            {
                PaymentMethodHelper.ClearCreditCardInfo();
                PaymentMethodHelper.ClearPromotionCardInfo();
            }

            OnlinePaymentPageOpened     = false;
            PromotionPaymentPageOpened  = false;
        }
        private async void GetPaymentMethods()
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await GetPaymentMethodsAsync();
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }
        async Task GetPaymentMethodsAsync()
        {
            TaskResponse response = await WebApiService.GetAllPaymentMethods();
            if (response.IsSucceed)
            {
                // The cart is fetched and stored before the methods are bound, so sub-pages pushed
                // later see the refreshed cart.
                var _shoppingCart = await ShoppingCartHelper.GetInstance.GetShoppingCart(this,true, true);

                await ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, _shoppingCart);

                // On success Data is cast directly. GoCreditCard later reads this stored response.
                paymentResponseModel = (PaymentMethodResponseModel)response.Data;
                ViewModel = new PaymentMethodViewModel(paymentResponseModel.PaymentMethods);
                payment_method_list.BindingContext = ViewModel;

                // The reward section is only ever shown here and is never hidden again when the
                // flag is false.
                if (paymentResponseModel.DisplayRewardPoints)
                {
                    layoutDisplayRewardPoints.IsVisible     = true;
                    lblRewardPointsBalance.Text             = paymentResponseModel.RewardPointsAmount ?? "";
                }
             }
             else
             {
                // On failure an empty list is bound, so no stale methods remain selectable. The
                // alert appears only when the response asks for it.
                ViewModel = new PaymentMethodViewModel(new List<PaymentMethodModel>());
                payment_method_list.BindingContext = ViewModel;
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
             }
        }

        private async void SetListEnable(bool value)
        {
            payment_method_list.IsEnabled = value;
        }
        private bool IsListEnable()
        {
            return payment_method_list.IsEnabled;
        }

        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (PaymentMethodModel)payment_method_list.SelectedItem;
            
            // The list stays disabled until the next OnAppearing. Clearing SelectedItem in
            // DelayedActionAsync fires this handler again with a null item, but IsListEnable is
            // then false, so that second event is ignored.
            if (payment_method_list.SelectionMode == SelectionMode.Single && IsListEnable())
            {
                SetListEnable(false);
                if (selectedItem != null)
                {
                    Device.BeginInvokeOnMainThread(async () => {
                        await DelayedActionAsync(150, selectedItem);
                    });
                }
             }
        }
        public async Task DelayedActionAsync(int delay, PaymentMethodModel selectedItem)
        {
            await Task.Delay(delay);
            payment_method_list.SelectedItem = null;
            // MasterPass is checked before IsOnline, so an online MasterPass method still goes to
            // MasterPassPage. Sodexo and TokenFlex are handled the same way, both on
            // PromotionCardPage.
            if (selectedItem.PaymentMethodSystemName == PaymentMethodModel.MasterPassType)
            {
                PaymentMethodHelper.ClearPromotionCardInfo();
                await Shell.Current.Navigation.PushAsync(new MasterPassPage(selectedItem));
            }
            else if (selectedItem.IsOnline)
            {
                PaymentMethodHelper.ClearPromotionCardInfo();
                OnlinePaymentPageOpened = true;
                GoCreditCard(selectedItem);
            }
            else if (selectedItem.PaymentMethodSystemName == PaymentMethodModel.SodexoCartType)
            {
                PaymentMethodHelper.ClearCreditCardInfo();

                PromotionPaymentPageOpened = true;
                await Shell.Current.Navigation.PushAsync(new PromotionCardPage(selectedItem));
            }
            else if (selectedItem.PaymentMethodSystemName == PaymentMethodModel.TokenFlexCartTypeSystemName)
            {
                
                PaymentMethodHelper.ClearCreditCardInfo();

                PromotionPaymentPageOpened = true;
                await Shell.Current.Navigation.PushAsync(new PromotionCardPage(selectedItem));
            }
            else
            {
                PaymentMethodHelper.ClearPromotionCardInfo();
                PaymentMethodHelper.ClearCreditCardInfo();
                  
                Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
                // Methods without a page of their own are saved at once. The call is not awaited,
                // so the indicator is turned off as soon as the call returns.
                PaymentMethodHelper.SavePaymentMethod(this, selectedItem.PaymentMethodSystemName);
                Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
            }
        }

        private async void GoCreditCard(PaymentMethodModel pmm)
        {
            // Copies the 3D requirement and the reward-points flag from the last successful load
            // onto the model. Items exist only after such a load, so paymentResponseModel is set
            // by then.
            pmm.P_treeDRequired             = paymentResponseModel.TreeDRequired;
            pmm.P_useCreditCardRewardPoints = paymentResponseModel.UseCreditCardRewardPoints;

            await Shell.Current.Navigation.PushAsync(new CreditCardPage(pmm));
        }
    }
}
