/*
 * Shows a confirmation for a placed order by putting the order number into a localized message,
 * clears the stored additional-order parent id and requests the shopping cart. When the page
 * disappears, it clears card and promotion data, sends an "OrderCompleted" message and pops back
 * to the navigation root.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Services;
using System;
using System.Threading.Tasks;
using static Valdelor.Etailer.Helpers.Utils;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)] 
    public partial class OrderCompletedPage : ContentPage
    {
        public OrderCompletedPage(string orderNumber)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            txtOrderCompleted.Text = string.Format(LocalizationHelper.GetString("OrderCompletedMessage"), orderNumber);
            SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");

            SetShoppingCartSummary();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            PaymentMethodHelper.ClearCreditCardInfo();
            PaymentMethodHelper.ClearPromotionCardInfo();
            // Subscribers registered for OrderCompletedPage with key "OrderCompleted" receive true
            // each time the page disappears.
            MessagingCenter.Send<OrderCompletedPage, bool>(this, "OrderCompleted", true);
            Navigation.PopToRootAsync();
        }

        private async Task SetShoppingCartSummary()
        {
            ShoppingCartHelper.GetInstance.GetShoppingCart(this, 0, false);
        }

        private async void ContinueClick(object sender, EventArgs e)
        {
            StartAppShell();
        }

        /// <summary>
        /// Returning true marks the hardware back press as handled, so the page does not navigate
        /// back.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
