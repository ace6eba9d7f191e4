/*
 * Collects the card holder name, card number, expiry date and CVV for a chosen payment method,
 * checks them, and writes them encrypted into the shared static CreditCartModel. The constructor
 * refills the form from whatever that model already holds, decrypting and re-masking it. On tap,
 * Save() validates and stores each field in turn, then the click handler either fetches a reward
 * amount or saves the payment method through PaymentMethodHelper. The OnlinePaymentSaved flag, set
 * just before either handoff, decides whether leaving the page wipes the stored card data.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Resources.Languages;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModel;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer.Modals
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCardPage : ContentPage
    {
        /// <summary>
        /// The chosen payment method; its 3D requirement and system name decide the checkbox state
        /// and which handoff the click handler uses.
        /// </summary>
        PaymentMethodModel pmm;
        CreditCardPageViewModel viewModel = new CreditCardPageViewModel();
        /// <summary>
        /// Stays false until a handoff starts; while it is false, OnDisappearing clears the stored
        /// card info. A failed reward lookup resets it to false.
        /// </summary>
        bool OnlinePaymentSaved;
        public CreditCardPage(PaymentMethodModel pmm)
        {
            InitializeComponent();
            CreditCardWarningHeader.IsVisible = ConstantHelper.CreditCardWarning;
            CreditCardWarningHeader.Text = LocalizationHelper.GetString(ConstantHelper.CreditCardWarningHeader);

            if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.FenreVio)
            {
                CreditCardWarningFooter.IsVisible = true;
            }

            NavigationPage.SetBackButtonTitle(this, "");
            this.Title = LocalizationHelper.GetString(nameof(AppResources.PaymentPageTitle));
            this.BindingContext = viewModel;

            this.pmm = pmm;
            // A method that requires 3D forces the checkbox on and locks it, and Save() then
            // copies the requirement instead of reading the checkbox.
            if (pmm.P_treeDRequired == true)
            {
                cart_is_three_d.IsChecked = true;
                cart_is_three_d.IsEnabled = false;
                rowChkIsThreeD.IsEnabled = false;
            }

            // Refills the form from earlier encrypted entries and passes empty values through
            // unchanged. The card number is stored without dashes and is re-masked into groups of
            // four here.
            viewModel.CardUser = !string.IsNullOrEmpty(CreditCartModel.OwnerName) ? CryptionHelper.Decrypt(CreditCartModel.OwnerName) : CreditCartModel.OwnerName;
            viewModel.CardNumber = !string.IsNullOrEmpty(CreditCartModel.CreditCardNo) ? Utils.ApplyMask(CryptionHelper.Decrypt(CreditCartModel.CreditCardNo), "XXXX-XXXX-XXXX-XXXX") : CreditCartModel.CreditCardNo;
            // For example, a stored month "03" and year "2027" become "03/2027", which Save()
            // splits at "/" again.
            viewModel.CardExpirationDate = !string.IsNullOrEmpty(CreditCartModel.ExpireMouth.ToString()) && !string.IsNullOrEmpty(CreditCartModel.ExpireYear.ToString()) ? CryptionHelper.Decrypt(CreditCartModel.ExpireMouth.ToString()) + "/" + CryptionHelper.Decrypt(CreditCartModel.ExpireYear.ToString()) : "";
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Card data is kept only once a handoff has begun, so backing out before that erases
            // it.
            if (!OnlinePaymentSaved)
            {
                PaymentMethodHelper.ClearCreditCardInfo();
            }
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // Defers the remaining work to a later turn of the UI loop.
            await Task.Yield();

            // When the basket was refreshed elsewhere, card entry is dropped and navigation goes
            // back to the root page; the pop is not awaited.
            if (Utils.GetBoolPreferences(Constants.keyBasketHasBeenRefreshed))
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString(nameof(AppResources.BasketHasBeenRefreshedPleaseRetryAgain)), ToastNotificationType.Warning);
                _ = Navigation.PopToRootAsync();
            }

            // Re-enables the button that the click handler leaves disabled after a handoff that
            // did not throw.
            ContinueButton.IsEnabled = true;
        }
        private async void Save(object sender, EventArgs e)
        {
            // Disables the tapped button against double submission; each failure path toggles it
            // back on.
            EnableToggle((View)sender);
            var resultCardInfos = Save();
            if (!string.IsNullOrEmpty(resultCardInfos))
            {
                await DisplayAlert(LocalizationHelper.GetString(nameof(AppResources.Info)), resultCardInfos, LocalizationHelper.GetString(nameof(AppResources.Ok)));
                EnableToggle((View)sender);
                return;
            }
            // Reward-point methods and two specific gateway names go through the reward lookup,
            // which gets the fields still encrypted; every other method is saved directly.
            if (pmm.P_useCreditCardRewardPoints || pmm.PaymentMethodSystemName == PaymentMethodModel.GarantiMethodName ||
                pmm.PaymentMethodSystemName == PaymentMethodModel.GarantiPayMethodName)
            {
                try
                {
                    // Set before the await, so the page disappearing during the call keeps the
                    // card data.
                    OnlinePaymentSaved = true;
                    await PaymentMethodHelper.GetRewardAmount(this, pmm.PaymentMethodSystemName, "", CreditCartModel.OwnerName, CreditCartModel.CreditCardNo,
                        CreditCartModel.ExpireMouth.ToString(), CreditCartModel.ExpireYear.ToString(), CreditCartModel.Cvc);
                }
                catch (Exception ex)
                {
                    OnlinePaymentSaved = false;
                    await DisplayAlert(LocalizationHelper.GetString(nameof(AppResources.Info)), ex.Message, LocalizationHelper.GetString(nameof(AppResources.Ok)));
                    EnableToggle((View)sender);
                }
            }
            else
            {
                OnlinePaymentSaved = true;
                PaymentMethodHelper.SavePaymentMethod(this, pmm.PaymentMethodSystemName);
            }
        }

        /// <summary>
        /// Flips the state rather than setting it, so calls must come in pairs: one to disable and
        /// one to restore.
        /// </summary>
        private void EnableToggle(View view)
        {
            view.IsEnabled = !view.IsEnabled;
        }

        /// <summary>
        /// Returns the first warning text in a fixed order, or an empty string when every check
        /// passes. Each field is written to CreditCartModel as soon as it passes, so a later
        /// failure leaves the earlier fields holding the new values.
        /// </summary>
        string Save()
        {
            // The 3D flag comes from the checkbox only when the method doesn't require 3D.
            if (pmm.P_treeDRequired == false)
            {
                CreditCartModel.TreeD = cart_is_three_d.IsChecked;
            }
            else
            {
                CreditCartModel.TreeD = pmm.P_treeDRequired;
            }

            if (string.IsNullOrEmpty(viewModel.CardUser))
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardOwnerNameEmptyWarning));
            }
            CreditCartModel.OwnerName = CryptionHelper.Encrypt(viewModel.CardUser);

            if (string.IsNullOrEmpty(viewModel.CardNumber))
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardNumberEmptyWarning));
            }

            // The check runs on the masked text with its dashes; the dashes are removed only when
            // the number is stored.
            if (CreditCardDigitHelper.CheckCardNumber(viewModel.CardNumber) == false)
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardNumberFormatWarning));
            }

            CreditCartModel.CreditCardNo = CryptionHelper.Encrypt(viewModel.CardNumber.ToString().Replace("-", string.Empty));

            if (string.IsNullOrEmpty(viewModel.CardExpirationDate))
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateFormatWarning));
            }
            if (!viewModel.CardExpirationDate.Contains("/"))
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateFormatWarning));
            }
            // "03/27" splits into "03" and "27"; "03/27/1" gives three parts and is rejected.
            var monthAndYear = viewModel.CardExpirationDate.Split('/');
            if (monthAndYear.Length != 2)
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateFormatWarning));
            }

            int month = 0;
            try
            {
                // A parsed negative value such as "-3" passes here but fails the range check
                // below.
                month = int.Parse(monthAndYear[0]);
            }
            catch (Exception)
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateFormatWarning));
            }
            // The month is checked against both bounds here. Non-numeric text has already
            // been rejected by the parse above.
            if (month < 1 || month > 12)
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateFormatWarning));
            }

            int year = 0;
            try
            {
                // The year has no range check here; whether it is two or four digits is left to
                // IsExpDateExpired.
                year = int.Parse(monthAndYear[1]);
            }
            catch (Exception)
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateFormatWarning));
            }
            if (!CreditCardDigitHelper.IsExpDateExpired(month, year))
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardExpDateExpired));
            }

            // Pads the month to two digits, so 3 is stored as "03". The constructor joins the
            // decrypted month and year with "/" (ApplyMask would drop the month's leading zero).
            // The year is stored as parsed, without padding.
            if (month < 10)
            {
                CreditCartModel.ExpireMouth = CryptionHelper.Encrypt("0" + month.ToString());
            }
            else
            {
                CreditCartModel.ExpireMouth = CryptionHelper.Encrypt(month.ToString());
            }


            CreditCartModel.ExpireYear = CryptionHelper.Encrypt(year.ToString());

            // The CVV is checked last, so its warning appears only after the name, number and
            // expiry have all passed.
            if (string.IsNullOrEmpty(viewModel.CardCvv))
            {
                return LocalizationHelper.GetString(nameof(AppResources.CardCvvEmptyWarning));
            }
            CreditCartModel.Cvc = CryptionHelper.Encrypt(viewModel.CardCvv);



            // The click handler treats an empty result as success.
            return "";

        }

        async void CreditCardWarningHeader_Tapped(object sender, EventArgs e)
        {
            // Stays disabled while the push is awaited, so repeated taps don't stack popups. It is
            // re-enabled once the push completes, not when the popup closes.
            CreditCardWarningHeader.IsEnabled = false;

            await Shell.Current.Navigation.PushModalAsync(new Partial.CustomPopUp(Partial.CustomPopUp.PopupTypeEnum.Basic, Partial.CustomPopUp.HeaderType.Warning,
            LocalizationHelper.GetString(ConstantHelper.DebitCardWarningTitle),
            LocalizationHelper.GetString(ConstantHelper.DebitCardWarningDescription),
            null, null, null, LocalizationHelper.GetString(nameof(AppResources.Ok)), null, null, null, null, null, true));

            CreditCardWarningHeader.IsEnabled = true;
        }

        void CardNumberEntry_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            Renderers.BorderlessEntry entry = (Renderers.BorderlessEntry)sender;
            // Allows the longest valid length for the current number plus the separator count. For
            // example, a helper result of 16 with a separator length of 3 gives a limit of 19,
            // which fits "XXXX-XXXX-XXXX-XXXX".
            entry.MaxLength = CreditCardDigitHelper.CardNumberLengths(entry.Text).Max() + CreditCardDigitHelper.SeperetorLength;

            // The CVV limit is worked out from the card number text, so it updates as the number
            // changes.
            CVVEntry.MaxLength = CreditCardDigitHelper.CVVNumberLengths(entry.Text).Max();
        }
    }
}
