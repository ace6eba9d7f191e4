/*
 * Shows the final order-approval step of checkout and carries the order from a server summary to
 * confirmation. On its first appearance the page fetches the order summary, stores it in
 * orderSummary and copies it into labels, agreement web views and visibility flags through
 * SetSummaryDetail. Tapping approve refreshes customer info, requires the visible agreement
 * checkboxes to be ticked, may ask for a confirmation, and then either starts the MasterPass check
 * or calls CheckoutOrderConfirm. The server's reply decides whether a bank app is launched, a
 * secure payment web view or the completed-order page is pushed, or the app shell is restarted.
 * The approve button's enabled state is flipped by EnableToggle, so every path that stops without
 * leaving the page must flip it back exactly once.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CheckoutOrderApprovePage : ContentPage
    {
        /// <summary>
        /// Keeps the order summary from being fetched again each time the page reappears, for
        /// example after coming back from a payment page.
        /// </summary>
        bool FirstLoad = true;
        string LastReferanceNumber;
        string LastTLVToken;
        CheckMasterPassResponseModel CurrentOrderPurchaseResponse;

        /// <summary>
        /// The summary is loaded only on the first appearance, and only when the basket-refreshed
        /// preference is false; if it is set, the user is warned and sent back to the root page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Lets OnAppearing return to its caller before the rest of the method runs as a
            // continuation.
            await Task.Yield();
            if (Utils.GetBoolPreferences(Constants.keyBasketHasBeenRefreshed))
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("BasketHasBeenRefreshedPleaseRetryAgain"),
                    ToastNotificationType.Warning, 5);
                Navigation.PopToRootAsync();
            }
            else
            {
                await Task.Delay(100);
                // FirstLoad is cleared even when the load fails, so a failed first load is not
                // retried by later appearances.
                if (FirstLoad)
                {
                    GetOrderSummary();
                }
                FirstLoad = false;
            }
            // Setting the button to enabled on every appearance resets the on/off parity that
            // EnableToggle depends on, for example when a payment page is popped while the button
            // is disabled.
            btnApprove.IsEnabled = true;
        }

        /// <summary>
        /// Null until the first successful GetOrderSummaryAsync; SetSummaryDetail and CheckoutOrder
        /// both dereference it.
        /// </summary>
        OrderDetailModel orderSummary;

        public CheckoutOrderApprovePage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(typeof(CheckoutOrderApprovePage).Name, typeof(CheckoutOrderApprovePage).Name);
            // A constructor cannot await, so this refresh only starts here; btnApprove_Clicked
            // awaits a fresh call before checking out.
            GetCustomerInfo();
        }

        async Task GetCustomerInfo()
        {
            await WebApiService.GetCustomerInfo();
        }

        /// <summary>
        /// The spinner starts before the await and stops after it, on the main thread, whether or
        /// not the load succeeded.
        /// </summary>
        async void GetOrderSummary(bool UseReward = false, bool showToastInfo = false)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            await GetOrderSummaryAsync(UseReward);
            if (showToastInfo)
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"),
                        ToastNotificationType.Success, 2);
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

        }

        /// <summary>
        /// MainContiner becomes visible only when the load succeeds; on failure an alert appears
        /// only if the response asks for it, and the container stays hidden.
        /// </summary>
        async Task GetOrderSummaryAsync(bool UseReward = false)
        {
            var response = await WebApiService.GetOrderSummary(UseReward);
            if (response.IsSucceed)
            {
                orderSummary = (OrderDetailModel)response.Data;
                SetSummaryDetail();
                ShowMainContainer();
            }
            else if (response.ShowError)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        /// <summary>
        /// Set by SetSummaryDetail from the summary's agreement flag and read by btnApprove_Clicked
        /// to decide whether the agreement checkboxes are checked.
        /// </summary>
        bool enableAggreament;
        void SetSummaryDetail()
        {
            // Exactly one of the two shipping title labels stays visible: the total title when
            // there is a shipping address or the method name equals this literal, and the store
            // title otherwise.
            if (orderSummary.HasShippingAddress || string.Equals(orderSummary.ShippingMethodName, "Hızlı Teslimat"))
            {
                lblShippingTotalStoreTitle.IsVisible = false;
            }
            else
            {
                lblShippingTotalTitle.IsVisible = false;
            }


            if (orderSummary.HasShippingAddress)
            {
                lblDeliveryAddressText.Text = AddressModel.GetShippingAddress(orderSummary.ShippingAddress);
            }

            lblDeliveryInfoSummary.Text = orderSummary.DeliveryDate;

            // When InvoiceReceipt is true, a localized message replaces the billing address.
            if (!orderSummary.InvoiceReceipt)
            {
                lblInvoiceAddress.Text = AddressModel.GetBillingAddress(orderSummary.BillingAddress);
            }
            else
            {
                lblInvoiceAddress.Text = LocalizationHelper.GetString("InvoiceReceiptMessage");
            }

            if (orderSummary.ShoppingCart.RewardPointsEnoughToPayForOrder)
            {
                layoutRedeemedRewardPoints.IsVisible = true;
                // The minus sign is stripped only for the description text, so a redeemed amount
                // of "-150" gives "150" there, while the value label below keeps "-150".
                string usableRewardPoint = orderSummary.ShoppingCart.RedeemedRewardPointsAmount.Replace("-", "");
                // The three values fill the localized format string's placeholders 0, 1 and 2 in
                // this order, so the translated text must use those positions.
                UseRewardDescription.Text = string.Format(LocalizationHelper.GetString("UseRewardDescription"), orderSummary.ShoppingCart.CustomerRewardPointsBalance, orderSummary.ShoppingCart.CustomerRewardPointsAmount, usableRewardPoint);
                lblRedeemedRewardPointsValue.Text = orderSummary.ShoppingCart.RedeemedRewardPointsAmount;
            }

            if (UserHelper.GetInstance.GetDisableBillingAddressCheckoutStep())
                pnlInvoiceInfo.IsVisible = false;
            else
                pnlInvoiceInfo.IsVisible = true;


            #region Sozlesme ve aydinlatma formu
            // Each agreement section is shown only if its HTML is non-empty, and the HTML string
            // is rendered directly by its web view.
            if (orderSummary.obAgreementEnabled)
            {
                if (!string.IsNullOrEmpty(orderSummary.sellingAgreement))
                {
                    DistanceSellingContract.IsVisible = true;
                    HtmlWebViewSource sellingAgreementSource = new HtmlWebViewSource() { Html = orderSummary.sellingAgreement };
                    wvSellingAgreement.Source = sellingAgreementSource;
                }
                else
                {
                    DistanceSellingContract.IsVisible = false;
                }
                if (!string.IsNullOrEmpty(orderSummary.disclosureForm))
                {
                    DisclosureFormContract.IsVisible = true;
                    HtmlWebViewSource disclosureFormSource = new HtmlWebViewSource() { Html = orderSummary.disclosureForm };
                    wvDisclosureForm.Source = disclosureFormSource;
                }
                else
                {
                    DisclosureFormContract.IsVisible = false;
                }
                enableAggreament = true;
            }
            else
            {
                DisclosureForm.IsVisible = false;
                SellingAgreement.IsVisible = false;
                enableAggreament = false;
            }
            DistanceSellingContract.IsVisible = enableAggreament;
            #endregion
            if (!string.IsNullOrEmpty(orderSummary.PaymentMethodFriendlyName))
            {
                lblPaymentMethod.Text = orderSummary.PaymentMethodFriendlyName;
            }

            if (!string.IsNullOrEmpty(orderSummary.OrderNote))
            {
                lblorderNote.Text = orderSummary.OrderNote;
            }

            // The earned-points row is shown only when the amount is non-empty; otherwise it keeps
            // its XAML visibility.
            if (!string.IsNullOrEmpty(orderSummary.ShoppingCart.WillEarnRewardPointsAmount))
            {
                layoutPointsToBeEarned.IsVisible = true;
                lblPointsToBeEarnedValue.Text = orderSummary.ShoppingCart.WillEarnRewardPointsAmount ?? "";
            }

            lblTotalRowValue.Text = orderSummary.ShoppingCart.FormattedOrderTotal;

            lblFormattedOrderTotal.Text = orderSummary.ShoppingCart.FormattedOrderTotalFriendlyName;
            lblPaymentMethodAdditionalFeeRowValue.Text = orderSummary.ShoppingCart.FormattedPaymentMethodAdditionalFee;
            lblPaymentMethodAdditionalFee.Text = orderSummary.ShoppingCart.PaymentMethodAdditionalFeeFriendlyName;
            lblShippingTotal.Text = orderSummary.ShoppingCart.FormattedShipping;
            lblShippingTotalTitle.Text = orderSummary.ShoppingCart.FormattedShippingFriendlyName;
            lblShippingTotalStoreTitle.Text = orderSummary.ShippingMethodName;
            lblSubTotalRowValue.Text = orderSummary.ShoppingCart.FormattedSubTotal;
            lblSubTotal.Text = orderSummary.ShoppingCart.FormattedSubTotalFriendlyName;
            lblDiscountRowValue.Text = orderSummary.ShoppingCart.FormattedOrderTotalDiscount;
            lblDiscount.Text = orderSummary.ShoppingCart.OrderTotalDiscountFriendlyName;

            // A zero or negative fee hides the fee row.
            if (orderSummary.ShoppingCart.PaymentMethodAdditionalFee > 0)
            {
                layoutCartFooterPaymentMethodAdditionalFee.IsVisible = true;
            }
            else
            {
                layoutCartFooterPaymentMethodAdditionalFee.IsVisible = false;
            }

            // The coupon amounts are summed and negated for display; coupons of 10 and 5.5 give
            // 15.5, then -15.5, formatted with the current culture.
            float discountTotal = 0;

            if (orderSummary.ShoppingCart.DiscountCoupons != null && orderSummary.ShoppingCart.DiscountCoupons.Count > 0)
            {
                foreach (var coupon in orderSummary.ShoppingCart.DiscountCoupons)
                {
                    discountTotal += coupon.Amount;
                    // With several coupons, the label is overwritten on each pass and ends up
                    // showing the last coupon's code.
                    lblDiscountCouponCode.Text = coupon.CouponCode;
                }

                discountTotal *= -1;

                lblDiscountCouponRowValue.Text = discountTotal.ToString();
            }
            else
            {
                layoutCartFooterDiscountCoupon.IsVisible = false;
            }
        }

        /// <summary>
        /// Flips the current state instead of setting it, so one disable must be paired with
        /// exactly one re-enable; an extra call leaves the button in the opposite state.
        /// </summary>
        void EnableToggle(View view)
        {
            view.IsEnabled = !view.IsEnabled;
        }

        void ShowMainContainer()
        {
            MainContiner.IsVisible = true;
        }

        async void btnApprove_Clicked(object sender, EventArgs e)
        {
            // The button is disabled before customer info is refreshed, so a second tap during this
            // await is not accepted. Each path that stops without checking out re-enables it with a
            // second toggle.
            EnableToggle((View)sender);
            await GetCustomerInfo();
            if (enableAggreament)
            {
                // Only one warning is shown per tap, and the distance-selling checkbox is checked
                // before the disclosure one; a checkbox is required only while its section is
                // visible.
                if (!chkContrat.IsChecked && DistanceSellingContract.IsVisible)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("DistanceSellingWarning"), LocalizationHelper.GetString("Ok"));
                    EnableToggle((View)sender);
                }
                else if (!chkDisclosure.IsChecked && DisclosureFormContract.IsVisible)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("DisclosureFormWarning"), LocalizationHelper.GetString("Ok"));
                    EnableToggle((View)sender);
                }
                else
                {
                    await CheckoutOrder();
                }
            }
            else
            {
                await CheckoutOrder();
            }
        }

        async Task CheckoutOrder()
        {
            // The confirmation dialog is skipped for the Zenralia customer; every other customer
            // must accept it, and declining re-enables the button.
            if (App.AppCustomer != ValdelorMobileEtailerCustomerEnum.Zenralia)
            {

                var answer = await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("WarningCheckoutOrderConfirm"), LocalizationHelper.GetString("Continue"), LocalizationHelper.GetString("GiveUp"));
                if (answer)
                {
                    // The MasterPass path is started without being awaited and reports its outcome
                    // through OnCheckMasterPassResult, so CheckoutOrder returns before that
                    // outcome is known.
                    if (orderSummary.PaymentMethod == PaymentMethodModel.MasterPassType)
                    {
                        CheckMasterpass();
                    }
                    else
                        await CheckoutOrderConfirm();

                }
                else
                {
                    EnableToggle(btnApprove);
                }
            }
            else
            {
                if (orderSummary.PaymentMethod == PaymentMethodModel.MasterPassType)
                {
                    CheckMasterpass();
                }
                else
                    await CheckoutOrderConfirm();
            }
        }

        /// <summary>
        /// The parameter names hide the fields of the same names, so only the passed values (empty
        /// strings by default) go into the confirm request.
        /// </summary>
        async Task CheckoutOrderConfirm(string selectedCardName = "", string LastReferanceNumber = "", string LastTLVToken = "")
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            var response = await WebApiService.OrderConfirm(ConfirmOrderModel.SetConfirmObject(selectedCardName, LastReferanceNumber, LastTLVToken));
            if (response.IsSucceed)
            {
                var responseModel = (OrderConfirmResponseModel)response.Data;
                // Code 1 means the order was accepted; the reply then decides the next page: a
                // non-empty GPID opens the bank app, otherwise redirect HTML opens the secure web
                // view, and otherwise the completed page opens directly.
                if (responseModel.ResponseInfo.Code == 1)
                {
                    if (!string.IsNullOrEmpty(responseModel.GPID))
                    {
                        // The install check runs only on Android and iOS, using different
                        // identifiers; on any other platform installed stays true and no app is
                        // launched, but the waiting page is still pushed.
                        var installed = true;
                        // If the bank app is missing, the spinner is stopped and the approve button
                        // re-enabled before the method returns.
                        if (Device.RuntimePlatform == "Android")
                        {
                            installed = Utils.checkAppIsInstalled(PaymentMethodModel.GarantiPayPackageName);
                            if (!installed)
                            {
                                await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("WarningBonusFlasNotInstalled"), LocalizationHelper.GetString("Ok"));
                                indicator.IsRunning = false;
                                EnableToggle(btnApprove);
                                return;
                            }
                        }
                        else if (Device.RuntimePlatform == "iOS")
                        {
                            installed = Utils.checkAppIsInstalled(PaymentMethodModel.GarantiPayPackageNameIOS);
                            if (!installed)
                            {
                                await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("WarningBonusFlasNotInstalled"), LocalizationHelper.GetString("Ok"));
                                indicator.IsRunning = false;
                                EnableToggle(btnApprove);
                                return;
                            }
                        }

                        var gpModel = new GarantiPayModel()
                        {
                            GPID = responseModel.GPID,
                            AndroidPackageName = responseModel.AndroidPackageName,
                            AndroidClassName = responseModel.AndroidClassName,
                            MerchantId = responseModel.MerchantId,
                            TerminalId = responseModel.TerminalId,
                            IOSDeepLink = responseModel.IOSDeepLink
                        };
                        // The order number is saved in preferences before the external app takes
                        // the foreground, so it outlives this page's state.
                        await Utils.SaveStringPreferences(Constants.GarantiOrderNumber, responseModel.OrderNo);
                        if (Device.RuntimePlatform == "Android")
                        {
                            await DependencyService.Get<IAppHandler>().LaunchApp(gpModel);
                        }
                        else if (Device.RuntimePlatform == "iOS")
                        {
                            var url = $"{gpModel.IOSDeepLink}?garantiPayId={gpModel.GPID}&merchantId={gpModel.MerchantId}&terminalId={gpModel.TerminalId}";
                            await DependencyService.Get<IAppHandler>().LaunchApp(url);
                        }
                        // Pushed modally through Shell without animation.
                        await Shell.Current.Navigation.PushModalAsync(new WaitingForPaymentPage(), false);
                    }
                    else if (!string.IsNullOrEmpty(responseModel.RedirectHtml) && responseModel.RedirectHtml != "null")
                    {
                        // MultiNet passes its own method name, MasterPass passes
                        // "Payments.Default", and other methods use the page constructor's
                        // default.
                        if (orderSummary.PaymentMethod == PaymentMethodModel.MultiNetCartType)
                            await Navigation.PushAsync(new SecurePaymentWebViewPage(responseModel.RedirectHtml, responseModel.OrderNo, orderSummary.PaymentMethod));
                        else if (orderSummary.PaymentMethod == PaymentMethodModel.MasterPassType)
                        {

                            await Navigation.PushAsync(new SecurePaymentWebViewPage(responseModel.RedirectHtml, responseModel.OrderNo, "Payments.Default"));
                        }
                        else
                            await Navigation.PushAsync(new SecurePaymentWebViewPage(responseModel.RedirectHtml, responseModel.OrderNo));
                    }
                    else
                    {
                        await Navigation.PushAsync(new OrderCompletedPage(responseModel.OrderNo));
                    }
                }
                else if (responseModel.ResponseInfo.Code == 2)
                {
                    // Code 2 clears the stored additional-order parent id and restarts the app
                    // shell after the message; the button is not re-enabled because the shell
                    // replaces this page.
                    await Utils.SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");
                    await DisplayAlert(LocalizationHelper.GetString("Info"), responseModel.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                    Utils.StartAppShell();
                }
                else
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), responseModel.ResponseInfo.Message, LocalizationHelper.GetString("Ok"));
                    // Any other code leaves the user here, so the button is turned back on.
                    EnableToggle(btnApprove);
                }

            }
            else
            {
                if (response.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                // The button is re-enabled whether or not an error was shown.
                EnableToggle(btnApprove);
            }

            // Reached on every path except the missing-bank-app returns, which stop the spinner
            // themselves before returning.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });
        }

        /// <summary>
        /// These four handlers only show or hide the popup web views filled by SetSummaryDetail.
        /// </summary>
        void SellingAgreementWebViewShow_Clicked(object sender, EventArgs e)
        {
            popupSellingAgreementWebView.IsVisible = true;
        }

        void SellingAgreementWebViewClose_Clicked(object sender, EventArgs e)
        {
            popupSellingAgreementWebView.IsVisible = false;
        }

        void DisclosureFormWebViewShow_Clicked(object sender, EventArgs e)
        {
            popupDisclosureFormWebView.IsVisible = true;
        }

        void DisclosureFormWebViewClose_Clicked(object sender, EventArgs e)
        {
            popupDisclosureFormWebView.IsVisible = false;
        }

        async void CheckMasterpass()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });

            // MainStackLayout, the callback and the user's mobile phone are passed to the helper;
            // the spinner started above is not stopped here, and the result arrives through
            // OnCheckMasterPassResult rather than a return value.
            PaymentMethodHelper.CheckMasterPass(MainStackLayout, OnCheckMasterPassResult, UserHelper.GetInstance.GetUserMobilePhone(), true);
        }
    }
}
