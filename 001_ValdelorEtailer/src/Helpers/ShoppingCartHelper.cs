/*
 * Keeps one shared, cached copy of the shopping cart fetched from WebApiService, answers product
 * lookups against it, and publishes the cart's item count and amount to listeners through
 * MessagingCenter "ChangeBadge" messages. The bool GetShoppingCart overload is the only place that
 * fetches and writes the cache. With refresh false it fetches only when nothing is cached, with
 * refresh true it always fetches, and any failure sets the cache back to null. The int
 * GetShoppingCart overload and the async IsProductInShoppingCart fetch through it first. The
 * synchronous lookup and GetItemIdByProductId read whatever is cached at that moment, and every
 * badge message carries a three-string array whose first element is "2".
 */
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    /// <summary>
    /// Single shared instance reached through GetInstance; the constructor is private, so no other
    /// instance can be made.
    /// </summary>
    public sealed class ShoppingCartHelper
    {
        /// <summary>
        /// Created on the first read of GetInstance and kept for the life of the process, so every
        /// caller shares the same cached cart.
        /// </summary>
        static ShoppingCartHelper instance = null;
        /// <summary>
        /// Last cart fetched successfully; null before the first fetch and after any failed one,
        /// which every reader below treats as an empty cart.
        /// </summary>
        private ShoppingCartResponseModel shoppingCartResponseModel;
        ShoppingCartHelper()
        {

        }
        public static ShoppingCartHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ShoppingCartHelper();
                }
                return instance;
            }
        }

        /// <summary>
        /// Publishes a badge from figures the caller already has, without touching the cache. For
        /// example, 3 products with "12,50" send {"2","3","12,50"}, and 3 products with an empty
        /// amount send the localized "MyCart" text instead. A count of 0 or less sends {"2","0",
        /// "MyCart" text} whatever the amount.
        /// </summary>
        internal async Task SetShoppingCartInfo(ContentPage page, string TotalAmount, int TotalProductCount)
        {
            if (TotalProductCount > 0)
            {
                if (!string.IsNullOrEmpty(TotalAmount))
                    MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", TotalProductCount.ToString(), TotalAmount });
                else
                    MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", TotalProductCount.ToString(), LocalizationHelper.GetString("MyCart") });
            }
            else
            {
                MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", "0", LocalizationHelper.GetString("MyCart") });
            }
        }
        /// <summary>
        /// Fetches through the bool overload before looking up, so refresh false reuses a cached
        /// cart and refresh true asks the server again. The null page means a failed fetch shows no
        /// alert; the result then reports not in basket with quantity 0.
        /// </summary>
        internal async Task<CheckProductModel> IsProductInShoppingCart(long productId, bool refresh)
        {
            await GetInstance.GetShoppingCart(null, refresh);
            CheckProductModel checkProductModel = new CheckProductModel();
            if (shoppingCartResponseModel != null)
            {
                if (shoppingCartResponseModel.Cart != null && shoppingCartResponseModel.Cart.Items != null && shoppingCartResponseModel.Cart.Items.Count > 0)
                {
                    if (shoppingCartResponseModel.Cart.Items.Any(x => x.ProductId == productId))
                    {
                        checkProductModel.InBasket = true;
                        // Any above guarantees a match, so FirstOrDefault cannot return null here;
                        // the first matching line supplies both the quantity and the note.
                        checkProductModel.Qty = shoppingCartResponseModel.Cart.Items.FirstOrDefault(x => x.ProductId == productId).Quantity;
                        checkProductModel.ProductNote = shoppingCartResponseModel.Cart.Items.FirstOrDefault(x => x.ProductId == productId).OBProductNote;
                    }
                    else
                    {
                        checkProductModel.InBasket = false;
                        checkProductModel.Qty = 0;
                    }
                }
                else
                {
                    checkProductModel.InBasket = false;
                    checkProductModel.Qty = 0;
                }
            }
            else
            {
                checkProductModel.InBasket = false;
                checkProductModel.Qty = 0;
            }
            return checkProductModel;
        }
        /// <summary>
        /// Reads only the current cache and never fetches, so it reflects the cart as of the last
        /// call that loaded it; unlike the async overload it leaves ProductNote unset.
        /// </summary>
        internal CheckProductModel IsProductInShoppingCart(long productId)
        {
            CheckProductModel checkProductModel = new CheckProductModel();
            if (shoppingCartResponseModel != null)
            {
                if (shoppingCartResponseModel.Cart != null && shoppingCartResponseModel.Cart.Items != null && shoppingCartResponseModel.Cart.Items.Count > 0)
                {
                    if (shoppingCartResponseModel.Cart.Items.Any(x => x.ProductId == productId))
                    {
                        checkProductModel.InBasket = true;
                        checkProductModel.Qty = shoppingCartResponseModel.Cart.Items.FirstOrDefault(x => x.ProductId == productId).Quantity;
                    }
                    else
                    {
                        checkProductModel.InBasket = false;
                        checkProductModel.Qty = 0;
                    }
                }
                else
                {
                    checkProductModel.InBasket = false;
                    checkProductModel.Qty = 0;
                }
            }
            else
            {
                checkProductModel.InBasket = false;
                checkProductModel.Qty = 0;
            }
            return checkProductModel;
        }
        /// <summary>
        /// The int parameter is ignored; this overload always forces a fresh fetch, updates the badge
        /// and returns the cart.
        /// </summary>
        internal async Task<ShoppingCartResponseModel> GetShoppingCart(ContentPage page, int value = 0, bool calculateAmountOnly = false)
        {
            // Always refetches through the bool overload, which replaces or clears the cached cart
            // before the badge below is built from it.
            await GetShoppingCart(page, true, calculateAmountOnly);
            // The badge message needs a sender even when no page asked.
            page = page ?? new ContentPage();
            if (shoppingCartResponseModel != null)
            {
                if (shoppingCartResponseModel.Cart != null)
                    await Utils.SaveBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED, shoppingCartResponseModel.Cart.GuestAddToCartEnable);
                // With items present and a non-empty FormattedSubTotal, an OrderTotal of 0 shows
                // the subtotal text and any other OrderTotal shows FormattedOrderTotal. An empty
                // subtotal text falls back to the "MyCart" label. If the fetch failed the cache is
                // null, and no badge is sent at all.
                if (shoppingCartResponseModel.Cart != null && shoppingCartResponseModel.Cart.Items != null && shoppingCartResponseModel.Cart.Items.Count > 0)
                {
                    if (!string.IsNullOrEmpty(shoppingCartResponseModel.Cart.FormattedSubTotal))
                    {
                        MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", shoppingCartResponseModel.Cart.Items.Count.ToString(), (shoppingCartResponseModel.Cart.OrderTotal==0) ? shoppingCartResponseModel.Cart.FormattedSubTotal : shoppingCartResponseModel.Cart.FormattedOrderTotal });
                    }
                    else
                    {
                        MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", shoppingCartResponseModel.Cart.Items.Count.ToString(), LocalizationHelper.GetString("MyCart") });
                    }
                }
                else
                {
                    MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", "0", LocalizationHelper.GetString("MyCart") });
                }
            }
            return shoppingCartResponseModel;
        }

        /// <summary>
        /// Maps a product id to the id of its cart line using the cached cart only. It returns 0
        /// when nothing is cached, the cart is empty or the product is absent, so callers must
        /// treat 0 as not found.
        /// </summary>
        internal long GetItemIdByProductId(int id)
        {
            long ItemId = 0;
            if (shoppingCartResponseModel != null && shoppingCartResponseModel.Cart != null && shoppingCartResponseModel.Cart.Items != null && shoppingCartResponseModel.Cart.Items.Count > 0)
            {
                if (shoppingCartResponseModel.Cart.Items.Any(x=>x.ProductId == id))
                {
                    ItemId = shoppingCartResponseModel.Cart.Items.FirstOrDefault(x => x.ProductId == id).Id;
                }
            }
            return ItemId;
        }

        /// <summary>
        /// Applies the same badge rules as the int GetShoppingCart overload to a cart the caller
        /// supplies; the cache is neither read nor updated. The model itself must not be null,
        /// since only its Cart is checked.
        /// </summary>
        internal async Task SetShoppingCartInfo(ContentPage page, ShoppingCartResponseModel shoppingCartResponse)
        {
            if (shoppingCartResponse.Cart != null && shoppingCartResponse.Cart.Items != null && shoppingCartResponse.Cart.Items.Count > 0)
            {
                if (!string.IsNullOrEmpty(shoppingCartResponse.Cart.FormattedSubTotal))
                {
                    MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", shoppingCartResponse.Cart.Items.Count.ToString(), (shoppingCartResponse.Cart.OrderTotal == 0) ? shoppingCartResponse.Cart.FormattedSubTotal : shoppingCartResponse.Cart.FormattedOrderTotal });
                }
                else
                {
                    MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", shoppingCartResponse.Cart.Items.Count.ToString(), LocalizationHelper.GetString("MyCart") });
                }
            }
            else
            {
                MessagingCenter.Send(page, "ChangeBadge", new string[] { "2", "0", LocalizationHelper.GetString("MyCart") });
            }
        }

        /// <summary>
        /// On success the response Data becomes the cache and the guest add-to-cart flag is saved
        /// from it. On failure with a page, a ResponseInfoModel with Code 2 clears the
        /// additional-order parent id preference, shows its message as a toast and starts another
        /// fetch. Otherwise an alert appears only when ShowError is set, and without a page a
        /// failure is silent.
        /// </summary>
        internal async Task<ShoppingCartResponseModel> GetShoppingCart(ContentPage page, bool refresh, bool calculateAmountOnly = false)
        {
            // With refresh false, a non-null cache is returned as is and no request is made.
            if (!refresh)
            {
                if (shoppingCartResponseModel == null)
                {
                    var response = await WebApiService.GetShoppingCart(calculateAmountOnly); 
                    if (response.IsSucceed)
                    {
                        shoppingCartResponseModel = (ShoppingCartResponseModel)response.Data;
                        if (shoppingCartResponseModel.Cart != null)
                            await Utils.SaveBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED, shoppingCartResponseModel.Cart.GuestAddToCartEnable);
                    }
                    else
                    {
                        if(page != null)
                        {
                            ResponseInfoModel responseInfo = (ResponseInfoModel)response.Data;
                            if (responseInfo != null && responseInfo.Code == 2)
                            {
                                Utils.SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");
                                Utils.ShowToast(LocalizationHelper.GetString("Info"), responseInfo.Message, ToastNotificationType.Success);
                                GetShoppingCart(page, refresh);
                            }
                            else if (response.ShowError)
                            {
                                await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                            }
                        }
                        // A failed fetch always drops the cache, so the next call with refresh
                        // false fetches again instead of reusing the old cart.
                        shoppingCartResponseModel = null;
                    }
                }
            }
            else
            {
                var response = await WebApiService.GetShoppingCart(calculateAmountOnly);
                if (response.IsSucceed)
                {
                    shoppingCartResponseModel = (ShoppingCartResponseModel)response.Data;
                    if (shoppingCartResponseModel.Cart != null)
                        await Utils.SaveBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED, shoppingCartResponseModel.Cart.GuestAddToCartEnable);
                }
                else
                {
                    if (page != null)
                    {
                        ResponseInfoModel responseInfo = (ResponseInfoModel)response.Data;
                        if (responseInfo != null && responseInfo.Code == 2)
                        {
                            Utils.SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");
                            Utils.ShowToast(LocalizationHelper.GetString("Info"), responseInfo.Message, ToastNotificationType.Success);
                            GetShoppingCart(page, refresh);
                        }
                        else if (response.ShowError)
                    {
                        await page.DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                    }                        
                    }
                    shoppingCartResponseModel = null;
                }
            }
            return shoppingCartResponseModel;
        }
        
    }
}
