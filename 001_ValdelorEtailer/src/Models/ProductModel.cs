/*
 * Represents one product for display and binding, with prices, descriptions, promotion dates,
 * ribbons, categories and manufacturers. Quantity and IsInBasket are read from the shopping-cart
 * helper by product Id on every get, so the cart is their source and the local fields only cache
 * the last value read or set. ShoppingCartUpdated raises notifications for both so that bindings
 * re-read the cart, then copies the cart quantity into FastQuantity. The other observable
 * properties raise PropertyChanged only when their value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Valdelor.Etailer.Helpers;

namespace Valdelor.Etailer.Models
{
    public class ProductModel : INotifyPropertyChanged
    {
        /// <summary>
        /// These are static, so one pair of values is shared by every product rather than stored
        /// per instance.
        /// </summary>
        public static float PriceMin;
        public static float PriceMax;

        public int Id { get; set; }
        public string ImgUrl { get; set; }
        public string Name { get; set; }
        public float Price { get; set; }
        public float OldPrice { get; set; }
        public float WebPrice { get; set; }
        public string CurrencyCode { get; set; }
        public bool IsScale { get; set; }
        public string UnitCode { get; set; }
        public string ImageMidUrl { get; set; }
        public string OldPriceStr { get; set; }
        public string PriceStr { get; set; }
        public bool HasPrice { get; set; }
        public int CategoryIndex { get; set; }
        public int CategoryId { get; set; }
        public decimal? SpecialPrice { get; set; }
        public string SpecialPriceStr { get; set; }
        public string ShortDescription { get; set; }

        public string FullDescription { get; set; }

        public string RewardPointStr { get; set; }

        public string UnitPrice { get; set; }

        public DateTime? PromotionStartDate { get; set; }

        public DateTime? PromotionEndDate { get; set; }

        public float DiscountRate { get; set; }

        public string FormattedPromotionDate
        {
            get
            {
                // Both dates are required. The result has the form dd.MM.yyyy-dd.MM.yyyy, and if
                // either date is null the text is empty.
                if (PromotionStartDate != null && PromotionEndDate != null)
                    return string.Format("{0}-{1}", PromotionStartDate?.ToString("dd.MM.yyyy"), PromotionEndDate?.ToString("dd.MM.yyyy"));

                return "";
            }
            set { }
        }

        public DateTime LastSeenDate { get; set; }

        public List<Ribbon> Ribbons { get; set; }

        public decimal OrderMinimumQuantity { get; set; }

        public List<FilterItemModel> Categories { get; set; }

        public List<FilterItemModel> Manufacturers { get; set; }

        public string PercentageDiff { get; set; }

        public string FormattedShortDescription
        {
            get
            {
                // Whitespace-only text counts as empty; otherwise the description is returned with
                // a leading platform line break.
                if (!string.IsNullOrEmpty(ShortDescription) && !string.IsNullOrWhiteSpace(ShortDescription))
                    return Environment.NewLine + ShortDescription;

                return string.Empty;
            }
            set { }
        }

        /// <summary>
        /// Uses only the first manufacturer. It is empty for the FenreVio customer or when
        /// there are no manufacturers.
        /// </summary>
        public string ManufacturerName
        {
            get
            {
                if (Manufacturers != null && Manufacturers.Count > 0)
                {
                    if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.FenreVio)
                        return string.Empty;

                    return Manufacturers[0].Name;
                }

                return string.Empty;
            }
            set { }
        }

        private float quantity = 0;

        public float Quantity
        {
            get
            {
                // Each read replaces the cached value with the cart's quantity for this Id, so a
                // value assigned through the setter lasts only until the next read.
                quantity = ShoppingCartHelper.GetInstance.IsProductInShoppingCart(Id).Qty;
                return quantity;
            }
            set
            {
                // Notifies only on change, which makes bindings call the getter again and so fetch
                // the cart value.
                if (quantity != value)
                {
                    quantity = value;
                    OnPropertyChanged(nameof(Quantity));
                }
            }
        }

        /// <summary>
        /// Stored only locally; unlike Quantity, it never consults the cart on read.
        /// </summary>
        private float fastQuantity = 0;
        public float FastQuantity
        {
            get => fastQuantity;
            set
            {
                if (fastQuantity != value)
                {
                    fastQuantity = value;
                    OnPropertyChanged(nameof(FastQuantity));
                }
            }
        }

        private bool isInBasket;
        public bool IsInBasket
        {
            get
            {
                // Follows the same pattern as Quantity: the cart decides the value, and the setter
                // only caches and notifies.
                isInBasket = ShoppingCartHelper.GetInstance.IsProductInShoppingCart(Id).InBasket;

                return isInBasket;
            }
            set
            {
                if (isInBasket != value)
                {
                    isInBasket = value;
                    OnPropertyChanged(nameof(IsInBasket));
                }
            }
        }

        private bool isBusyWithCartUpdate;
        public bool IsBusyWithCartUpdate
        {
            get => isBusyWithCartUpdate;
            set
            {
                if (isBusyWithCartUpdate != value)
                {
                    isBusyWithCartUpdate = value;
                    OnPropertyChanged(nameof(IsBusyWithCartUpdate));
                }
            }
        }

        private bool showAnimation;

        public bool ShowAnimation
        {
            get => showAnimation;
            set
            {
                if (showAnimation != value)
                {
                    showAnimation = value;
                    OnPropertyChanged(nameof(ShowAnimation));
                }
            }
        }



        private decimal orderStep;
        public decimal OrderStep
        {
            get
            {
                // A positive stored step is used as is, while zero or a negative step falls back
                // to ConstantHelper.MultiplierOfScaledProduct. The setter raises no change
                // notification.
                if (orderStep > 0)
                    return orderStep;
                else
                    return ConstantHelper.MultiplierOfScaledProduct;
            }
            set
            {
                if (orderStep != value)
                {
                    orderStep = value;
                }
            }
        }

        #region Property Changed Methods

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Property Changed Methods

        /// <summary>
        /// Defaults to a fixed image address until it is assigned.
        /// </summary>
        public string ImageUrl { get; set; } = "https://www.grocer.example/images/thumbs/0006587_meyve-ve-sebze_256.jpeg";

        /// <summary>
        /// Notifies both cart-backed properties first so their getters re-read the cart. Assigning
        /// FastQuantity from Quantity then raises its own notification only if the value differs.
        /// </summary>
        internal void ShoppingCartUpdated()
        {
            OnPropertyChanged(nameof(Quantity));
            OnPropertyChanged(nameof(IsInBasket));
            this.FastQuantity = this.Quantity;
        }
    }

    /// <summary>
    /// Holds a label's picture, text and position separately for the product detail view and the
    /// category view, plus an active flag and an integer priority.
    /// </summary>
    public class Ribbon
    {
        public bool Active { get; set; }
        public string ProductDetailPrictureUrl { get; set; }
        public string ProductDetailText { get; set; }
        public string ProductDetailPosition { get; set; }
        public string CategoryPictureUrl { get; set; }
        public string CategoryText { get; set; }
        public string CategoryPosition { get; set; }
        public int Priority { get; set; }
    }

    /// <summary>
    /// Holds a single image address for a product picture.
    /// </summary>
    public class ProductPictureModel
    {
        public string ImageUrl { get; set; }
    }
}
