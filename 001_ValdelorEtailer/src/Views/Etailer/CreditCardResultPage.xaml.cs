/*
 * Shows the outcome of a credit card payment, either as a localized message picked by a numeric
 * result code or as error text passed in by the caller. Both constructors store the order id and
 * retry flag, show or hide the retry button, blank the back button title and clear the saved
 * additional-order parent id preference. The hardware back button does nothing here, so the user
 * leaves through the home or retry buttons.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreditCardResultPage : ContentPage
    {
        string orderId;
        bool allowToRetry = true;
        public CreditCardResultPage(string errorCode, string orderId, bool allowToRetry = true)
        {
            InitializeComponent();
            this.orderId = orderId;
            this.allowToRetry = allowToRetry;
            // This must run after InitializeComponent and after allowToRetry is assigned, since it
            // reads the field and sets btnTryAgain.
            SetRetryButton();

            NavigationPage.SetBackButtonTitle(this, "");

            // Codes not listed here, such as "3" or null, leave txtDescription with whatever the
            // XAML gives it; "0" shows the success message.
            switch (errorCode)
            {
                case "-1":
                    txtDescription.Text = LocalizationHelper.GetString("systemexception");
                    break;
                case "0":
                    txtDescription.Text = LocalizationHelper.GetString("ProcessSuccess");
                    break;
                case "1":
                    txtDescription.Text = LocalizationHelper.GetString("limityetersiz");
                    break;
                case "2":
                    txtDescription.Text = LocalizationHelper.GetString("onaylanmadi");
                    break;
                case "4":
                    txtDescription.Text = LocalizationHelper.GetString("teknikproblem");
                    break;
                case "5":
                    txtDescription.Text = LocalizationHelper.GetString("bankaileiletisimegecilemedi");
                    break;
                case "6":
                    txtDescription.Text = LocalizationHelper.GetString("secure3Donayialinamadi");
                    break;
                case "7":
                    txtDescription.Text = LocalizationHelper.GetString("secure3Donayhatasi");
                    break;
            }

            // Cleared on every result, success or failure.
            Helpers.Utils.SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");
        }

        public CreditCardResultPage(string orderId, bool hasError, string errorDescription, bool allowToRetry = true)
        {
            InitializeComponent();
            this.orderId = orderId;
            this.allowToRetry = allowToRetry;
            SetRetryButton();
            NavigationPage.SetBackButtonTitle(this, "");

            // When hasError is false, errorDescription is ignored even if it holds text.
            if (hasError)
            {
                txtDescription.Text = errorDescription;
            }

            Helpers.Utils.SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");
        }

        private void SetRetryButton()
        {
            btnTryAgain.IsVisible = allowToRetry;
        }

        /// <summary>
        /// Stored card and promotion card details are cleared before the app shell restarts.
        /// </summary>
        private async void HomepageClicked(object sender, EventArgs e)
        {
            PaymentMethodHelper.ClearCreditCardInfo();
            PaymentMethodHelper.ClearPromotionCardInfo();

            Utils.StartAppShell();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so this page cannot be left that way.
            return true;
        }

        private async void btnTryAgain_Clicked(object sender, EventArgs e)
        {
            // The new web service path keeps card details, pushes the payment methods page and
            // then removes this page so going back skips it; the old path clears card details and
            // returns to the root page.
            if (ConstantHelper.IsWebServiceNew)
            {
                await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                this.Navigation.RemovePage(this);
            }
            else
            {
                PaymentMethodHelper.ClearCreditCardInfo();
                PaymentMethodHelper.ClearPromotionCardInfo();

                this.Navigation.PopToRootAsync();
            }
        }
    }
}
