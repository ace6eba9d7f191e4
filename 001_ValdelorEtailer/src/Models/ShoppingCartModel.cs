/*
 * Bindable cart totals. Each amount comes as a number and as preformatted text, along with
 * discounts, taxes, coupons, reward points, free-shipping thresholds and labels. Items is the one
 * property that notifies bindings, and only when a different list instance is assigned. The
 * write-only DeliveryFeeContent turns incoming HTML into a web view source. The other values are
 * plain properties filled from the reply.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Valdelor.Etailer.Resources;
using Xamarin.Forms;

namespace Valdelor.Etailer.Models
{
    public class ShoppingCartModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Public backing store for Items. Writing it directly changes the list without notifying
        /// anyone.
        /// </summary>
        public List<ShoppingCartItemModel> _Items { get; set; }

        public List<ShoppingCartItemModel> Items
        {
            get => _Items;
            set
            {
                // Compares by reference, so changing the contents of the same list raises nothing;
                // assign a new list to refresh bindings.
                if (this._Items != value)
                {
                    this._Items = value;
                    OnPropertyChanged(nameof(Items));
                }
            }
        }

        public List<string> Warnings { get; set; }

        public float SubTotal { get; set; }

        public string FormattedSubTotal { get; set; }

        public string FormattedShipping { get; set; }

        public float SubTotalDiscount { get; set; }

        public string FormattedPaymentMethodAdditionalFee { get; set; }
        public float PaymentMethodAdditionalFee { get; set; }

        public string FormattedSubTotalDiscount { get; set; }

        public float Tax { get; set; }

        public string FormattedTax { get; set; }

        public DiscountModel Discounts { get; set; }
        public float OrderTotal { get; set; }

        public string FormattedOrderTotal { get; set; }

        public float OrderTotalDiscount { get; set; }

        public string FormattedOrderTotalDiscount { get; set; }

        public AlternativeProductOptionsModel AlternativeProductOptions { get; set; }

        public List<TaxeRateModel> TaxRates { get; set; }

        public bool DisplayTaxRates { get; set; }

        public bool DisplayTax { get; set; }

        public List<DiscountCouponModel> DiscountCoupons { get; set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public List<TransferPackagingOptionModel> TransferPackingOptions { get; set; }

        /// <summary>
        /// Amounts that come both as decimal values and as text; keep each pair in step when
        /// filling them.
        /// </summary>
        public decimal FreeShippingAmount { get; set; }
        public string FormattedFreeShippingAmount { get; set; }

        public decimal RemainingFreeShippingAmount { get; set; }
        public string FormattedRemainingFreeShippingAmount { get; set; }

        public string WillEarnRewardPointsAmount { get; set; }
        public decimal WillEarnRewardPoints { get; set; }
        public decimal RedeemedRewardPoints { get; set; }
        public string RedeemedRewardPointsAmount { get; set; }

        public decimal CustomerRewardPointsBalance { get; set; }
        public string CustomerRewardPointsAmount { get; set; }

        public bool RewardPointsEnoughToPayForOrder { get; set; }

        public bool GuestAddToCartEnable { get; set; }

        public bool DeliveryFeeDisplay { get; set; }
        public string DeliveryFeeHeader { get; set; }

        /// <summary>
        /// Write-only input. The raw string is not stored, only converted.
        /// </summary>
        public string DeliveryFeeContent
        {
            set {
                // Null or empty input leaves the previous DeliveryFeeContentHTMLSource unchanged
                // instead of clearing it.
                if (!string.IsNullOrEmpty(value))
                {
                    DeliveryFeeContentHTMLSource = new HtmlWebViewSource
                    {
                        Html = value
                    };
                }
            }
        }

        /// <summary>
        /// The value that gets bound; it stays null until non-empty HTML is assigned through
        /// DeliveryFeeContent.
        /// </summary>
        public HtmlWebViewSource DeliveryFeeContentHTMLSource { get; set; }

        public string FormattedOrderTotalFriendlyName { get; set; }

        public string PaymentMethodAdditionalFeeFriendlyName { get; set; }

        public string FormattedShippingFriendlyName { get; set; }

        public string FormattedSubTotalFriendlyName { get; set; }

        public string OrderTotalDiscountFriendlyName { get; set; }
    }
}
