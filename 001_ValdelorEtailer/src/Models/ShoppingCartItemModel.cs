/*
 * Bindable cart line. Prices and quantities come from the reply, and getters build the text shown
 * on screen. Quantity raises a change event when it really changes, and FormattedWarnings joins
 * the Warnings list for display. OrderStep and OrderMinimumQuantity fall back to defaults when no
 * positive value is stored, so quantity steppers always have a usable step and minimum.
 */
using System.Collections.Generic;
using System.Linq;
using Valdelor.Etailer.Helpers;
using Xamarin.Forms;
using System.ComponentModel;

namespace Valdelor.Etailer.Models
{
    public class ShoppingCartItemModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the FormattedWarnings setter; the getter rebuilds its text from Warnings.
        /// </summary>
        private string _FormattedWarnings;
        public long Id { get; set; }

        public string ImageURL { get; set; }
        public string ImageMidURL { get; set; }
        public long ProductId { get; set; }

        public string ProductName { get; set; }

        private float _Quantity;

        /// <summary>
        /// Zero means unset, and the getter then returns the fallback.
        /// </summary>
        private decimal orderStep = 0;
        private decimal orderMinimumQuantity = 0;

        public float UnitPrice { get; set; }

        public float SubTotal { get; set; }
        public float Discount { get; set; }
        public int? OBAlternativeProductOptionId { get; set; }
        public string OBAlternativeProductOption { get; set; }
        public string OBProductNote { get; set; }
        public bool OBIsScalable { get; set; }
        public string OBProductSaleUnit { get; set; }

        public string OBFormattedSubTotal { get; set; }
        public string OBFormattedUnitPrice { get; set; }

        public List<string> Warnings { get; set; }
        public string FormattedWarnings
        {
            get
            {
                // Joins each warning on its own line, for example ["A","B"] gives "A\nB"; null or
                // empty gives an empty string.
                if (this.Warnings != null && this.Warnings.Count >= 1)
                {
                    return string.Join("\n", this.Warnings.ToArray());
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Assigning notifies bindings, which then read the getter, and the getter
                // recomputes from Warnings.
                if (_FormattedWarnings != value)
                {
                    _FormattedWarnings = value;
                    OnPropertyChanged("FormattedWarnings");
                }
            }
        }

        public string FormatedQuantity
        {
            // Items that are not scalable use plain ToString. Scalable items keep at most two
            // decimals, so 1.333 with unit "kg" shows "1.33 kg" and 2.0 shows "2 kg". The
            // separator follows the current culture.
            get =>
                 ((!OBIsScalable) ? Quantity.ToString() : string.Format("{0:0.##}", Quantity)) + " " + OBProductSaleUnit;
        }

        public string FormatedPrice
        {
            // Same two-decimal format, followed by the current currency symbol.
            get =>
                 string.Format("{0:0.##}", UnitPrice) + " " + ConstantHelper.CurrentCurrencySymbol;
        }

        /// <summary>
        /// Compares floats exactly, so only a changed value raises "Quantity".
        /// </summary>
        public float Quantity { get => _Quantity; set { if (_Quantity != value) { _Quantity = value; OnPropertyChanged("Quantity"); } } }

        public decimal OrderStep
        {
            get
            {
                // A stored step of zero or less falls back to
                // ConstantHelper.MultiplierOfScaledProduct.
                if (orderStep > 0)
                {
                    return orderStep;
                }
                else
                {
                    return ConstantHelper.MultiplierOfScaledProduct;
                }
            }
            set
            {
                if (orderStep != value)
                {
                    orderStep = value;
                }
            }
        }

        public decimal OrderMinimumQuantity
        {
            get
            {
                // Zero or a negative value gives 1. This setter raises no change event.
                if (orderMinimumQuantity > 0)
                {
                    return orderMinimumQuantity;
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                if (orderMinimumQuantity != value)
                {
                    orderMinimumQuantity = value;
                }
            }
        }

        #region INotifyPropertyChanged    
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
