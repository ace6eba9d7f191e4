/*
 * Shows the shopping basket and lets the user change item quantities, delete items and start
 * checkout. Each refresh fetches the cart through ShoppingCartHelper, binds it as the page's
 * BindingContext and list source, then switches between the empty and filled layouts and sets the
 * header, footer, quick actions and coupon badge from it. The plus and minus buttons change the
 * bound quantity at once, then start or restart a per-product CountDownTimer; the dictionaries
 * keyed by product id hold each product's timer, remaining delay and last known quantity. A failed
 * save in UpdateCartItemAsync puts the quantity back from that baseline, and isBusyWithCartUpdate
 * blocks further clicks while a save runs. Checkout refreshes the cart, sends unregistered users
 * through login first, then shows a warning, offers packaging options, or moves on to the address
 * or payment page.
 */
using FFImageLoading;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BasketPage : ContentPage
    {
        public BasketPage()
        {
            // The list's ItemTemplate is replaced in code after the XAML loads, so each cart row
            // uses the template built here rather than one declared in markup.
            InitializeComponent();
            ShoppingCartItemListView.ItemTemplate = new DataTemplate(new gp { root = this }.LoadDataTemplate);
            Title = string.Empty;
            NavigationPage.SetBackButtonTitle(this, "");
            // The analytics screen is reported under the class name for both screen arguments; the
            // null-conditional call skips reporting when no IFirebaseAnalyticsService is
            // registered.
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(typeof(BasketPage).Name, typeof(BasketPage).Name);
            // The task is not awaited, so the constructor returns before the customer info request
            // finishes.
            GetCustomerInfo();
        }

        private async Task GetCustomerInfo()
        {
            await WebApiService.GetCustomerInfo();
        }

        /// <summary>
        /// This async void wrapper shows the busy overlay, waits for the full refresh and hides the
        /// overlay again. Both visibility changes go through the main thread because the await may
        /// resume elsewhere. HandleBasketNeedsToUpdate calls it.
        /// </summary>
        private async void GetShoppingCartInfo()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                popupImageView.IsVisible = true;
            });
            await GetShoppingCartInfoAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                popupImageView.IsVisible = false;
            });
        }
        /// <summary>
        /// Fetches the cart, rebinds the page and list to it, and records the first cart warning
        /// and the packaging options for ContinueToCheckoutAction. SetBasketComponents runs even
        /// when the response is null, so the header, footer and quick actions are reset for an
        /// empty basket. The refreshed flag is saved as true at the end, and
        /// DelayedCheckoutActionAsync sets it back to false before navigating.
        /// </summary>
        private async Task GetShoppingCartInfoAsync(bool calculateAmountOnly = false)
        {
            ShoppingCartResponseModel shoppingCartResponse = await ShoppingCartHelper.GetInstance.GetShoppingCart(this, 0, calculateAmountOnly);

            if (shoppingCartResponse != null)
            {
                BindingContext = shoppingCartResponse.Cart;
                // Only the first warning is kept, and any bracket-and-quote wrapper is removed;
                // for example ["Min order"] becomes Min order. An empty warning list leaves
                // orderWarning empty, which lets checkout continue.
                orderWarning = shoppingCartResponse.Cart.Warnings.Count > 0 ? shoppingCartResponse.Cart.Warnings[0].ToString().Replace("[\"", "").Replace("\"]", "") : "";
                transferPackagingOptions = shoppingCartResponse.Cart.TransferPackingOptions;

                // Replacing ItemsSource creates new item objects, so code that looks up the list
                // afterwards matches rows by Id, as DelayedScrollAsync does.
                ShoppingCartItemListView.ItemsSource = shoppingCartResponse.Cart.Items;

                // A cart with no items is handled like a missing cart: the empty view is shown and
                // the binding is cleared.
                if (shoppingCartResponse.Cart != null && shoppingCartResponse.Cart.Items != null && shoppingCartResponse.Cart.Items.Count > 0)
                {
                    ShowCart(shoppingCartResponse);
                }
                else
                {
                    HideCart();
                }
            }
            else
            {
                HideCart();
            }
            SetBasketComponents(shoppingCartResponse);
            await Utils.SaveBoolPreferences(Constants.keyBasketHasBeenRefreshed, true);
        }
        /// <summary>
        /// Adds a minimum-quantity warning to each item whose OrderMinimumQuantity is above zero.
        /// Non-scalable items show the minimum truncated to a whole number with the localized piece
        /// unit, for example 2.5 shows as 2. Scalable items keep the decimal value and use kg.
        /// </summary>
        private void SetLocalwarnings(ShoppingCartResponseModel shoppingCartResponse)
        {
            shoppingCartResponse.Cart.Items.Where(item => item.OrderMinimumQuantity > decimal.Zero).ToList().ForEach(c =>
            {
                decimal orderMinimumQuantity = c.OBIsScalable ? c.OrderMinimumQuantity : (int)c.OrderMinimumQuantity;

                c.Warnings.Add(string.Format(LocalizationHelper.GetString("MinPermissibleAmountWarning"), orderMinimumQuantity
                    , c.OBIsScalable == false ? LocalizationHelper.GetString("Pcs") : "kg"));
            });
        }

        /// <summary>
        /// Shows only the empty-basket view and clears the page binding and the free-shipping
        /// message. It also passes a null cart and zero to ShoppingCartHelper.SetShoppingCartInfo.
        /// </summary>
        private void HideCart()
        {
            BasketCollectionViewContainer.IsVisible = false;
            CheckoutOrderButtonContainer.IsVisible = false;
            QuickActionsContainer.IsVisible = false;
            EmptyBasketView.IsVisible = true;
            BindingContext = null;
            txtBasketMessage.Text = string.Empty;

            ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, null, 0);

        }

        /// <summary>
        /// Shows the list, checkout button and quick actions for a non-empty cart. The
        /// additional-order area appears only while the keyAdditionalOrderParentId preference holds
        /// a value; the same preference picks the checkout route in DelayedCheckoutActionAsync.
        /// </summary>
        private void ShowCart(ShoppingCartResponseModel shoppingCartResponse)
        {
            BasketCollectionViewContainer.IsVisible = true;
            CheckoutOrderButtonContainer.IsVisible = true;
            QuickActionsContainer.IsVisible = true;
            EmptyBasketView.IsVisible = false;
            BindingContext = shoppingCartResponse.Cart;
            AdditionalOrderLayout.IsVisible = !string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.keyAdditionalOrderParentId));

            ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, shoppingCartResponse);
            // Sets the flag that makes ContinueToCheckoutAction block checkout with the
            // not-available-for-sale warning.
            SetProductMessage(shoppingCartResponse.Cart.Items);
        }

        private bool notAvailableForSaleProduct = false;
        /// <summary>
        /// The flag becomes true when any item has non-empty FormattedWarnings. A null item list
        /// gives false.
        /// </summary>
        private void SetProductMessage(List<ShoppingCartItemModel> items)
        {
            notAvailableForSaleProduct = items != null ? items.Any(x => !string.IsNullOrEmpty(x.FormattedWarnings)) : false;
        }

        private void SetBasketComponents(ShoppingCartResponseModel shoppingCartResponse)
        {
            // Runs after every refresh, whether or not a cart was returned. Each Set method checks
            // the response for null itself, except SetCouponBadge, which reads Cart once the
            // response is present.
            GetOrderNote();
            SetQuickActions(shoppingCartResponse);
            SetFooter(shoppingCartResponse);
            SetHeader(shoppingCartResponse);
            SetCouponBadge(shoppingCartResponse);
        }
        private void SetFooter(ShoppingCartResponseModel shoppingCartResponse)
        {
            // The footer is shown only when at least one item is in the cart; otherwise it is
            // hidden.
            if (shoppingCartResponse != null && shoppingCartResponse.Cart != null && shoppingCartResponse.Cart.Items.Count >= 1)
            {
                CollectionView_Footer.IsVisible = true;
                return;
            }
            CollectionView_Footer.IsVisible = false;
        }

        /// <summary>
        /// Picks the list header from the remaining free-shipping amount. Zero means free shipping
        /// is reached, so the empty header is used with no text. A positive amount uses the text
        /// header and fills the localized message with the formatted amount. A null response, or a
        /// negative amount, falls through to the empty header.
        /// </summary>
        private void SetHeader(ShoppingCartResponseModel shoppingCartResponse)
        {
            if (shoppingCartResponse != null && 
                shoppingCartResponse.Cart != null && 
                shoppingCartResponse.Cart.RemainingFreeShippingAmount == 0)
            {
                ShoppingCartItemListView.Header = this.Resources["CollectionEmptyView"];
                txtBasketMessage.Text = string.Empty;
            }
            else if (shoppingCartResponse != null && 
                     shoppingCartResponse.Cart != null && 
                     shoppingCartResponse.Cart.RemainingFreeShippingAmount > 0)
            {
                ShoppingCartItemListView.Header = this.Resources["CollectionHeaderTextMessageView"];
                txtBasketMessage.Text = string.Format(LocalizationHelper.GetString("FreeShippingRemainAmountMessage"), shoppingCartResponse.Cart.FormattedRemainingFreeShippingAmount);
            }
            else
            {
                ShoppingCartItemListView.Header = this.Resources["CollectionEmptyView"];
                txtBasketMessage.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shown and hidden on the same one-or-more-items test as the footer, so a refresh that
        /// returns an empty cart hides it even after ShowCart ran earlier.
        /// </summary>
        private void SetQuickActions(ShoppingCartResponseModel shoppingCartResponse)
        {
            if (shoppingCartResponse != null && shoppingCartResponse.Cart != null && shoppingCartResponse.Cart.Items.Count >= 1)
            {
                QuickActionsContainer.IsVisible = true;
                return;
            }
            QuickActionsContainer.IsVisible = false;
        }

        /// <summary>
        /// While true, the plus and minus handlers ignore clicks. UpdateCartItem sets it and both
        /// branches of UpdateCartItemAsync clear it.
        /// </summary>
        private bool isBusyWithCartUpdate;

        private string CurrentOrderNote = string.Empty;

        private string orderWarning = "";

        private List<TransferPackagingOptionModel> transferPackagingOptions = new List<TransferPackagingOptionModel>();

        /// <summary>
        /// Holds one countdown timer per product id. A timer is created on the first plus or minus
        /// click for that product, and the item and update mode given then stay with it for later
        /// clicks.
        /// </summary>
        private Dictionary<long, CountDownTimer> Timers = new Dictionary<long, CountDownTimer>();

        /// <summary>
        /// Seeded with the default update-delay constant for a product when its timer is first
        /// created.
        /// </summary>
        private Dictionary<long, int> RemainingTimes = new Dictionary<long, int>();

        /// <summary>
        /// Quantity used as the rollback baseline. It is first stored after the first click's
        /// change has been applied and is updated after each successful save.
        /// </summary>
        private Dictionary<long, float> LastKnownAmount = new Dictionary<long, float>();

        /// <summary>
        /// Opens the detail page for the tapped row. Clearing the selection in DelayActionAsync
        /// raises this event again with a null item, and the null check stops that second call from
        /// navigating.
        /// </summary>
        private void ProductListView_SelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            ShoppingCartItemModel selectedItem = (ShoppingCartItemModel)ShoppingCartItemListView.SelectedItem;
            if (ShoppingCartItemListView.SelectionMode == SelectionMode.Single && selectedItem != null)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayActionAsync(150, selectedItem.ProductId);
                });
            }
        }
        /// <summary>
        /// The short wait lets the selection show before it is cleared, and clearing it allows the
        /// same row to be tapped again. The long product id is cast to int for the detail page.
        /// </summary>
        public async Task DelayActionAsync(int delay, long productId)
        {
            await Task.Delay(delay);
            ShoppingCartItemListView.SelectedItem = null;

            await Shell.Current.Navigation.PushAsync(new ProductDetailPage((int)productId));
        }

        /// <summary>
        /// The quantity changes on screen at once, and the timer is then started, or restarted if
        /// it is already running. For example, at quantity 2 the first plus click shows 3 and
        /// stores 3 as the baseline. A second click shows 4 and restarts the existing timer.
        /// </summary>
        private void IncreaseButtonClicked(object sender, EventArgs e)
        {
            if (!isBusyWithCartUpdate)
            {
                ShoppingCartItemModel selectedItem = (ShoppingCartItemModel)((Button)sender).BindingContext;

                IncreaseQuantity(selectedItem);

                if (!Timers.ContainsKey(selectedItem.ProductId))
                {
                    Timers[selectedItem.ProductId] = new CountDownTimer(TimeSpan.FromMilliseconds(5),
                          (model, mode) => OnCountDown(model, mode), 
                          selectedItem, 
                          BasketUpdateModeEnum.Increase);

                    RemainingTimes[selectedItem.ProductId] = Constants.DefaultUpdateCartDelayTimeFromMilliseconds;
                    LastKnownAmount[selectedItem.ProductId] = selectedItem.Quantity;
                }

                if (Timers[selectedItem.ProductId].IsRunning())
                {
                    ReStartCountDown(selectedItem.ProductId);
                }
                else
                {
                    StartCountDown(selectedItem.ProductId);
                }
            }
        }

        /// <summary>
        /// Scalable items step by OrderStep rounded to one decimal, and the sum is rounded again to
        /// drop float drift; for example 1.2 plus a step of 0.3 gives 1.5. Other items step by 1.
        /// </summary>
        private void IncreaseQuantity(ShoppingCartItemModel selectedItem)
        {
            if (selectedItem.OBIsScalable)
            {
                selectedItem.Quantity += (float)Math.Round(selectedItem.OrderStep, 1);
                selectedItem.Quantity = (float)Math.Round(selectedItem.Quantity, 1);
            }
            else
            {
                selectedItem.Quantity = selectedItem.Quantity + 1;
            }
        }
        /// <summary>
        /// Mirrors IncreaseQuantity with the same rounding. A quantity already at zero is left
        /// unchanged.
        /// </summary>
        private void DecreaseQuantity(ShoppingCartItemModel selectedItem)
        {
            if (selectedItem.OBIsScalable)
            {
                if (selectedItem.Quantity != 0)
                {
                    selectedItem.Quantity -= (float)Math.Round(selectedItem.OrderStep, 1);
                    selectedItem.Quantity = (float)Math.Round(selectedItem.Quantity, 1);
                }
            }
            else
            {
                if (selectedItem.Quantity != 0)
                {
                    selectedItem.Quantity = selectedItem.Quantity - 1;
                }
            }
        }
        /// <summary>
        /// This async void entry point marks the page busy and shows the overlay on the main
        /// thread, then awaits the save.
        /// </summary>
        private async void UpdateCartItem(ShoppingCartItemModel selectedItem, BasketUpdateModeEnum updateMode)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                isBusyWithCartUpdate = true;
                popupImageView.IsVisible = true;
            });

            await UpdateCartItemAsync(selectedItem, updateMode);
        }
        /// <summary>
        /// Reads the current cart to get its alternative-product option, then sends the item's
        /// quantity and note to the server.
        /// </summary>
        private async Task UpdateCartItemAsync(ShoppingCartItemModel selectedItem, BasketUpdateModeEnum updateMode)
        {
            ShoppingCartResponseModel cart = await ShoppingCartHelper.GetInstance.GetShoppingCart(this);
            // A cart that could not be fetched (its alert already shown) fails the save like a refused one.
            TaskResponse response = cart?.Cart == null ? new TaskResponse(false, string.Empty, null, false) : await WebApiService.UpdateProductInCart(selectedItem.ProductName, (int)selectedItem.ProductId, selectedItem.Quantity, cart.Cart.AlternativeProductOptions.OBAlternativeProductOption, false, selectedItem.OBProductNote);

            // On success the cart is reloaded before the scroll, because the scroll looks up the
            // refreshed item by Id, and the busy state is cleared only after both finish.
            if (response.IsSucceed)
            {
                await GetShoppingCartInfoAsync();
                await DelayedScrollAsync(100, selectedItem);

                Device.BeginInvokeOnMainThread(() =>
                {
                    isBusyWithCartUpdate = false;
                    popupImageView.IsVisible = false;
                });

                // The toast differs only in its notification type, which depends on the configured
                // App.AppCustomer value.
                if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"), ToastNotificationType.Success, 2);
                }
                else
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"), ToastNotificationType.Info, 2);
                }                

                RecentlyViewedHelper.GetInstance.ShoppingCartUpdated((int)selectedItem.ProductId);
                HomePageWidgetHelper.GetInstance.ShoppingCartUpdated((int)selectedItem.ProductId);
                // The saved quantity becomes the new rollback baseline.
                LastKnownAmount[selectedItem.ProductId] = selectedItem.Quantity;
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    isBusyWithCartUpdate = false;
                    popupImageView.IsVisible = false;
                });

                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }

                // Rollback takes the baseline and then undoes one step against the update mode.
                // Continuing the plus-click example, the baseline 3 is restored and one step is
                // removed, giving 2, the quantity before the first click. When no baseline exists,
                // only the one-step reversal is applied.
                if (LastKnownAmount.ContainsKey(selectedItem.ProductId))
                {
                    selectedItem.Quantity = LastKnownAmount[selectedItem.ProductId];
                }

                if (updateMode == BasketUpdateModeEnum.Decrease)
                {
                    IncreaseQuantity(selectedItem);
                }
                else if (updateMode == BasketUpdateModeEnum.Increase)
                {
                    DecreaseQuantity(selectedItem);
                }
            }
        }

        /// <summary>
        /// Looks the item up again by Id in the current cart, because the list now holds the
        /// objects from the latest refresh. If the item is no longer present, no scroll happens.
        /// </summary>
        public async Task DelayedScrollAsync(int delay, ShoppingCartItemModel selectedItem)
        {
            await Task.Delay(delay);

            ShoppingCartItemModel shoppingCartItemModel = (await ShoppingCartHelper.GetInstance.GetShoppingCart(this))?.Cart?.Items?.FirstOrDefault(m => m.Id == selectedItem.Id);

            if (shoppingCartItemModel != null)
                ShoppingCartItemListView.ScrollTo(shoppingCartItemModel, null, ScrollToPosition.Center, false);
        }

        /// <summary>
        /// Stops a second delete confirmation from opening while one is still awaited; a click that
        /// arrives meanwhile still changes the quantity.
        /// </summary>
        private bool DeleteDisplayAlertIsOpen = false;

        /// <summary>
        /// A decrease has three outcomes. Falling below a positive minimum asks to delete the item;
        /// for example, at a minimum of 3 pieces, going from 3 to 2 opens the alert. Reaching zero
        /// with no minimum also asks to delete. Any other value starts or restarts the countdown,
        /// as IncreaseButtonClicked does.
        /// </summary>
        private async void DecreaseButtonClicked(object sender, EventArgs e)
        {
            if (!isBusyWithCartUpdate)
            {
                Button btn = (Button)sender;
                ShoppingCartItemModel selectedItem = (ShoppingCartItemModel)btn.BindingContext;

                DecreaseQuantity(selectedItem);

                if (selectedItem.OrderMinimumQuantity > decimal.Zero && selectedItem.Quantity < (float)selectedItem.OrderMinimumQuantity)
                {
                    // The alert shows non-scalable minimums truncated to a whole number. The unit
                    // here comes from OBProductSaleUnit being "kg", whereas SetLocalwarnings uses
                    // OBIsScalable.
                    decimal orderMinimumQuantity = selectedItem.OBIsScalable ? selectedItem.OrderMinimumQuantity : (int)selectedItem.OrderMinimumQuantity;
                    string unit = selectedItem.OBProductSaleUnit == "kg" ? "kg" : LocalizationHelper.GetString("Pcs");
                    // Stopping the pending countdown keeps a delayed save from sending the quantity
                    // below the minimum while the delete confirmation is open.
                    if (Timers.ContainsKey(selectedItem.ProductId))
                    {
                        StopCountDown(selectedItem.ProductId);
                    }
                    if (!DeleteDisplayAlertIsOpen)
                    {
                        DeleteDisplayAlertIsOpen = true;
                        if (await DisplayAlert(string.Format(LocalizationHelper.GetString("MinPermissibleAmountForDeleting"), orderMinimumQuantity, unit), LocalizationHelper.GetString("AreYouSureToDelete"), LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No")))
                        {
                            // The flag is cleared only after the alert closes, so a rapid second
                            // minus click cannot open a second alert meanwhile.
                            DeleteCartItem(selectedItem);
                        }
                        else
                        {
                            // On "No", the quantity returns to the stored baseline, or without one
                            // is stepped back up, which undoes the decrement that triggered the alert.
                            if (LastKnownAmount.ContainsKey(selectedItem.ProductId))
                            {
                                selectedItem.Quantity = LastKnownAmount[selectedItem.ProductId];
                            }
                            else IncreaseQuantity(selectedItem);
                        }
                        DeleteDisplayAlertIsOpen = false;
                    }
                }
                else if (selectedItem.Quantity == 0)
                {
                    // Stops a pending countdown so that a delayed save cannot send zero while the
                    // delete confirmation is open.
                    if (Timers.ContainsKey(selectedItem.ProductId))
                    {
                        StopCountDown(selectedItem.ProductId);
                    }
                    if (!DeleteDisplayAlertIsOpen)
                    {
                        DeleteDisplayAlertIsOpen = true;
                        if (await DisplayAlert(LocalizationHelper.GetString("DeletingCartItemAlertTitle"), LocalizationHelper.GetString("AreYouSureToDelete"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel")))
                        {
                            DeleteCartItem(selectedItem);
                        }
                        else
                        {
                            if (LastKnownAmount.ContainsKey(selectedItem.ProductId))
                            {
                                selectedItem.Quantity = LastKnownAmount[selectedItem.ProductId];
                            }
                            else IncreaseQuantity(selectedItem);
                        }
                        DeleteDisplayAlertIsOpen = false;
                    }
                }
                else
                {
                    // Mirrors the plus path, except that a timer created here carries Decrease as
                    // its mode.
                    if (!Timers.ContainsKey(selectedItem.ProductId))
                    {
                        Timers[selectedItem.ProductId] = new CountDownTimer(TimeSpan.FromMilliseconds(5),
                               (model, mode) => OnCountDown(model, mode),
                               selectedItem,
                               BasketUpdateModeEnum.Decrease);

                        RemainingTimes[selectedItem.ProductId] = Constants.DefaultUpdateCartDelayTimeFromMilliseconds;
                        LastKnownAmount[selectedItem.ProductId] = selectedItem.Quantity;
                    }

                    if (Timers[selectedItem.ProductId].IsRunning())
                    {
                        ReStartCountDown(selectedItem.ProductId);
                    }
                    else
                    {
                        StartCountDown(selectedItem.ProductId);
                    }
                }
            }
        }

        /// <summary>
        /// The cart is refreshed first, so the warnings, packaging options and sale flag checked in
        /// ContinueToCheckoutAction reflect the server's state.
        /// </summary>
        private async void CheckoutOrderButton_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                popupImageView.IsVisible = true;
            });
            await GetShoppingCartInfoAsync();
            Device.BeginInvokeOnMainThread(() =>
            {
                popupImageView.IsVisible = false;
            });

            if (UserHelper.GetInstance.IsRegister)
            {
                ContinueToCheckoutAction();
            }
            else
            {
                // The subscription is registered before LoginPage is pushed so that its message
                // cannot be missed. It unsubscribes on its first message, and checkout continues
                // only when that message carries true.
                MessagingCenter.Subscribe<LoginPage, bool>(this, "LoginCompleted", (InnerSender, args) =>
                {
                    MessagingCenter.Unsubscribe<LoginPage, bool>(this, "LoginCompleted");
                    if (args)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            ContinueToCheckoutAction();
                        });
                    }
                });
                ShoppingCartResponseModel cartResponseModel = await ShoppingCartHelper.GetInstance.GetShoppingCart(this);
                // Reads GuestAddToCartEnable from a fresh cart fetch and passes it to LoginPage.
                await Shell.Current.Navigation.PushAsync(new LoginPage(cartResponseModel.Cart.GuestAddToCartEnable));
            }
        }

        /// <summary>
        /// The not-available-for-sale warning takes priority over the server warning, and only one
        /// is shown, with its HTML stripped. Any warning stops checkout. Without one, packaging
        /// options are offered when present; otherwise checkout proceeds only if the fetched cart
        /// still has items.
        /// </summary>
        private async void ContinueToCheckoutAction()
        {
            string warningMessage = "";
            if (notAvailableForSaleProduct)
            {
                warningMessage = LocalizationHelper.GetString("NotAvailableForSaleProductWarning");
            }
            else if (!string.IsNullOrEmpty(orderWarning))
            {
                warningMessage = orderWarning;
            }

            if (!string.IsNullOrEmpty(warningMessage))
            {
                await DisplayAlert(LocalizationHelper.GetString("Warning"), Utils.StripHTML(warningMessage), LocalizationHelper.GetString("Ok"));
            }
            else
            {
                if (transferPackagingOptions != null && transferPackagingOptions.Count > 0)
                {
                    await ShowTransferPackagingOptionAsync();
                }
                else
                {
                    ShoppingCartResponseModel shoppingCartResponse = await ShoppingCartHelper.GetInstance.GetShoppingCart(this);
                    if (shoppingCartResponse != null && shoppingCartResponse.Cart != null && shoppingCartResponse.Cart.Items.Count >= 1)
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            await DelayedCheckoutActionAsync(150);
                        });
                    }
                }

            }
        }

        /// <summary>
        /// When an additional-order parent id is stored, the user must confirm and then goes to the
        /// payment methods page; choosing the give-up option stays on the basket. Without that id,
        /// checkout goes to the address page. Both routes call HandleOrderCompleted and set the
        /// refreshed flag back to false before navigating.
        /// </summary>
        public async Task DelayedCheckoutActionAsync(int delay)
        {
            await Task.Delay(delay);

            if (!string.IsNullOrEmpty(Utils.GetStringPreferences(Constants.keyAdditionalOrderParentId)))
            {
                if (await DisplayAlert(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("WarningAdditionalOrder"), LocalizationHelper.GetString("Continue"), LocalizationHelper.GetString("GiveUp")))
                {
                    HandleOrderCompleted();
                    await Utils.SaveBoolPreferences(Constants.keyBasketHasBeenRefreshed, false);
                    await Shell.Current.Navigation.PushAsync(new CheckoutPaymentMethodsPage());
                }
            }
            else
            {
                HandleOrderCompleted();

                await Utils.SaveBoolPreferences(Constants.keyBasketHasBeenRefreshed, false);

                await Shell.Current.Navigation.PushAsync(new CheckoutOrderAddressPage());
            }
        }

        /// <summary>
        /// The badge is shown when the cart has at least one discount coupon. A null response
        /// leaves the badge as it was.
        /// </summary>
        private void SetCouponBadge(ShoppingCartResponseModel shoppingCartResponse)
        {
            if (shoppingCartResponse != null)
            {
                if (shoppingCartResponse.Cart.DiscountCoupons != null && shoppingCartResponse.Cart.DiscountCoupons.Count >= 1)
                {
                    CouponBadge.IsVisible = true;
                }
                else
                {
                    CouponBadge.IsVisible = false;
                }
            }
        }

        /// <summary>
        /// Public hook that runs the full refresh with the busy overlay.
        /// </summary>
        public void HandleBasketNeedsToUpdate()
        {
            GetShoppingCartInfo();
        }
    }
}
