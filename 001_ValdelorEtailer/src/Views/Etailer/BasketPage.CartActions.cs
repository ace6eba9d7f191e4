/*
 * Runs the basket page's cart actions: the order note, deleting one item or clearing the whole
 * cart, cancelling an additional order, adding or removing a discount coupon, choosing a transfer
 * packaging option, product notes and a per-product countdown before an item update is sent. Most
 * actions share one flow. A click handler disables its button and asks the user through an alert
 * or prompt. An async void wrapper then shows popupImageView and awaits a Task method that calls
 * WebApiService. That method reloads the cart through GetShoppingCartInfoAsync on success, or
 * shows the service message when ShowError is set, and hides the overlay. State shared across
 * these methods lives on the page: CurrentOrderNote, transferPackagingOptions, and the Timers and
 * RemainingTimes dictionaries keyed by product id.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Partial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class BasketPage : ContentPage
    {
        /// <summary>
        /// Unsubscribing before subscribing keeps repeated calls from stacking handlers, so each
        /// "OrderCompleted" message triggers at most one cart reload, and a false argument leaves
        /// the cart untouched.
        /// </summary>
        public void HandleOrderCompleted()
        {
            MessagingCenter.Unsubscribe<OrderCompletedPage, bool>(this, "OrderCompleted");
            MessagingCenter.Subscribe<OrderCompletedPage, bool>(this, "OrderCompleted", (MessagingCenterSender, arg) =>
            {
                if (arg)
                {
                    GetShoppingCartInfo();
                }
            });
        }

        #region Order Note
        /// <summary>
        /// Flips IsEnabled rather than setting it. Handlers call it once on entry to block repeat
        /// taps while they await, and once more on their exit paths to turn the button back on.
        /// </summary>
        private void EnableToggle(View view)
        {
            view.IsEnabled = !view.IsEnabled;
        }
        /// <summary>
        /// The note is fetched fresh from the server before the prompt opens, so the prompt is
        /// prefilled with the stored note rather than a stale local copy.
        /// </summary>
        private async void OrderNote_Clicked(object sender, EventArgs e)
        {
            EnableToggle((ImageButton)sender);
            var mainShoppingCart = await ShoppingCartHelper.GetInstance.GetShoppingCart(this);
            if (mainShoppingCart != null)
            {
                Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = true; });

                await GetOrderNoteAsync();

                Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });

                // DisplayPromptAsync returns null on Cancel and a string on Ok, even an empty one.
                // An empty Ok result is therefore still saved, which clears the note on the
                // server.
                var result = await DisplayPromptAsync(LocalizationHelper.GetString("AddOrderNote"), LocalizationHelper.GetString("EnterYourOrderNote"),
                LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"), "", -1, null, CurrentOrderNote);

                if (result != null)
                {
                    CurrentOrderNote = result;
                    // SaveOrderNote is async void and is not awaited, so the button is enabled
                    // again while the save request may still be running.
                    SaveOrderNote();
                    EnableToggle((ImageButton)sender);
                }
                else
                    EnableToggle((ImageButton)sender);




            }
        }
        /// <summary>
        /// Loads the note and then updates the badge. Being async void, callers cannot await it or
        /// see its exceptions.
        /// </summary>
        private async void GetOrderNote()
        {
            await GetOrderNoteAsync();
            SetNoteBadgeVisibility();
        }
        private void SetNoteBadgeVisibility()
        {
            if (!string.IsNullOrEmpty(CurrentOrderNote))
                NoteBadge.IsVisible = true;
            else
                NoteBadge.IsVisible = false;
        }
        /// <summary>
        /// On success, a null or empty note from the server leaves CurrentOrderNote as it was, so
        /// an earlier value survives. On failure the note is reset to empty before any alert.
        /// </summary>
        private async Task GetOrderNoteAsync()
        {
            var taskResponse = await WebApiService.GetOrderNote();
            if (taskResponse.IsSucceed)
            {
                var result = (string)taskResponse.Data;
                if (!string.IsNullOrEmpty(result))
                    CurrentOrderNote = result;
            }
            else
            {
                CurrentOrderNote = string.Empty;

                if (taskResponse.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                        LocalizationHelper.GetString("Ok"));
            }
        }
        /// <summary>
        /// The overlay is shown before the save and hidden after it, on both the success and the
        /// failure path.
        /// </summary>
        private async void SaveOrderNote()
        {
            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = true; });

            await SaveOrderNoteAsync();

            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });
        }


        /// <summary>
        /// The badge is refreshed only on success, using the note just sent. On failure
        /// CurrentOrderNote already holds the new text, but the badge keeps its earlier state.
        /// </summary>
        private async Task SaveOrderNoteAsync()
        {
            var taskResponse = await WebApiService.SaveOrderNote(CurrentOrderNote);

            if (taskResponse.IsSucceed)
            {
                SetNoteBadgeVisibility();
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("OrderNoteSaved"), ToastNotificationType.Info, 2);
            }
            else if (taskResponse.ShowError)
                await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                 LocalizationHelper.GetString("Ok"));
        }
        #endregion Order Note

        /// <summary>
        /// The item to delete is the ShoppingCartItemModel bound to the tapped button's row, so no
        /// index lookup is needed.
        /// </summary>
        private async void DeleteCartItem_Clicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;
            EnableToggle(button);
            var selectedItem = (ShoppingCartItemModel)button.BindingContext;

            bool yes = await DisplayAlert(LocalizationHelper.GetString("DeletingCartItemAlertTitle"),
                LocalizationHelper.GetString("AreYouSureToDelete"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));
            if (yes)
            {
                // DeleteCartItem is not awaited, so the button is re-enabled as soon as the
                // request starts, not when it ends.
                DeleteCartItem(selectedItem);
                EnableToggle(button);
            }
            else
            {
                EnableToggle(button);
            }
        }

        /// <summary>
        /// Shows the overlay only. DeleteCartItemAsync hides it at its end on every path.
        /// </summary>
        private async void DeleteCartItem(ShoppingCartItemModel selectedItem)
        {
            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = true; });

            await DeleteCartItemAsync(selectedItem);
        }

        private async Task DeleteCartItemAsync(ShoppingCartItemModel selectedItem)
        {
            var taskResponse = await WebApiService.DeleteCartItemAsync(selectedItem.Id);

            if (taskResponse.IsSucceed)
            {
                // The cart is reloaded before the helpers are told of the change. The product id
                // lets RecentlyViewedHelper and HomePageWidgetHelper update that one product.
                await GetShoppingCartInfoAsync(false);

                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductRemovedFromCart"), ToastNotificationType.Info, 2);

                RecentlyViewedHelper.GetInstance.ShoppingCartUpdated((int)selectedItem.ProductId);
                HomePageWidgetHelper.GetInstance.ShoppingCartUpdated((int)selectedItem.ProductId);
            }
            else if (taskResponse.ShowError)
                await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                 LocalizationHelper.GetString("Ok"));

            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });
        }



        /// <summary>
        /// Asks for confirmation and starts the clear without awaiting it. Declining does nothing.
        /// </summary>
        private async void CleanTheCart_Cliked(object sender, EventArgs e)
        {
            bool yes = await DisplayAlert(LocalizationHelper.GetString("CleanTheCart"),
                LocalizationHelper.GetString("AreYouSureToCleanTheCart"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));

            if (yes)
            {
                CleanTheCart();
            }
        }

        private async void CancelAdditioanlOrder_Cliked(object sender, EventArgs e)
        {
            bool yes = await DisplayAlert(LocalizationHelper.GetString("CancelAdditionalOrder"),
                LocalizationHelper.GetString("AreYouSureToCancelAdditionalOrder"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));

            if (yes)
            {
                // Writes an empty string as the stored additional-order parent id, then restarts
                // the app shell so the pages are rebuilt without that order.
                await Utils.SaveStringPreferences(Constants.keyAdditionalOrderParentId, "");

                Utils.StartAppShell();
            }
        }

        private async void CleanTheCart()
        {
            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = true; });

            await CleanTheCartAsync();
        }

        /// <summary>
        /// Follows the single-item delete flow, but the helpers receive -1 in place of a product id
        /// to mark a change to the whole cart.
        /// </summary>
        private async Task CleanTheCartAsync()
        {
            var taskResponse = await WebApiService.CleanTheCartAsync();

            if (taskResponse.IsSucceed)
            {
                await GetShoppingCartInfoAsync(false);

                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("CartCleared"), ToastNotificationType.Info, 2);

                RecentlyViewedHelper.GetInstance.ShoppingCartUpdated(-1);
                HomePageWidgetHelper.GetInstance.ShoppingCartUpdated(-1);
            }
            else if (taskResponse.ShowError)
                await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                 LocalizationHelper.GetString("Ok"));

            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });
        }


        #region DiscountCoupon
        /// <summary>
        /// One button does both jobs. If the cart already has at least one coupon, only the first
        /// one, DiscountCoupons[0], is offered for removal. Otherwise the user is prompted for a
        /// new code.
        /// </summary>
        private async void ApplyCoupon_Clicked(object sender, EventArgs e)
        {
            EnableToggle((ImageButton)sender);
            var mainShoppingCart = await ShoppingCartHelper.GetInstance.GetShoppingCart(this);
            if (mainShoppingCart != null)
            {
                if (mainShoppingCart.Cart.DiscountCoupons != null && mainShoppingCart.Cart.DiscountCoupons.Count >= 1)
                {
                    string title = LocalizationHelper.GetString("DiscountCoupon") + ": " + mainShoppingCart.Cart.DiscountCoupons[0].CouponCode;
                    // With an amount of 10, the message reads the localized amount label, ": 10 ",
                    // the currency symbol, a blank line and then the removal question.
                    string message = LocalizationHelper.GetString("DiscountCouponAmount") + ": " + mainShoppingCart.Cart.DiscountCoupons[0].Amount.ToString() + " " + ConstantHelper.CurrentCurrencySymbol + "\n\n" + LocalizationHelper.GetString("WouldLikeToRemoveDiscountCoupon");
                    var action = await DisplayAlert(title, message, LocalizationHelper.GetString("Remove"), LocalizationHelper.GetString("Cancel"));
                    if (action)
                    {
                        DeleteDiscountCoupon();
                        EnableToggle((ImageButton)sender);
                    }
                    else
                        EnableToggle((ImageButton)sender);
                }
                else
                {
                    var result = await DisplayPromptAsync(LocalizationHelper.GetString("AddDiscountCoupon"), LocalizationHelper.GetString("EnterYourDiscountCoupon"),
                        LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"), string.Empty, -1);

                    // Cancel (null), empty and whitespace-only input are all treated alike and
                    // send nothing to the server.
                    if (!string.IsNullOrWhiteSpace(result))
                    {
                        ApplyDiscountCoupon(result);
                        EnableToggle((ImageButton)sender);
                    }
                    else
                        EnableToggle((ImageButton)sender);
                }
            }
        }
        private async void DeleteDiscountCoupon()
        {
            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = true; });
            await DeleteDiscountCouponAsync();
            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });
        }
        /// <summary>
        /// A toast appears only on success, and it is raised as a warning to mark the lost
        /// discount. Any failure shows the server message only when ShowError is set.
        /// </summary>
        private async Task DeleteDiscountCouponAsync()
        {
            var taskResponse = await WebApiService.DeleteDiscountCoupon();
            if (taskResponse.IsSucceed)
            {
                await GetShoppingCartInfoAsync(false);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("DiscountCouponDeleted"), ToastNotificationType.Warning, 2);
            }

            else if (taskResponse.ShowError)
                await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                 LocalizationHelper.GetString("Ok"));

            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });
        }
        private async void ApplyDiscountCoupon(string CurrentDiscountCoupon)
        {
            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = true; });
            await ApplyDiscountCouponAsync(CurrentDiscountCoupon);
        }
        /// <summary>
        /// On success the cart is reloaded so its totals include the discount. A rejected code
        /// leaves the cart as it was.
        /// </summary>
        private async Task ApplyDiscountCouponAsync(string CurrentDiscountCoupon)
        {
            var taskResponse = await WebApiService.ApplyDiscountCoupon(CurrentDiscountCoupon);
            if (taskResponse.IsSucceed)
            {
                await GetShoppingCartInfoAsync(false);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("DiscountCouponApplied"), ToastNotificationType.Success, 2);
            }

            else if (taskResponse.ShowError)
                await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                 LocalizationHelper.GetString("Ok"));

            Device.BeginInvokeOnMainThread(() => { popupImageView.IsVisible = false; });
        }
        #endregion DiscountCoupon

        #region TransferPackage

        /// <summary>
        /// Precondition: transferPackagingOptions must already be filled, since its Count sizes the
        /// display array. ClearAll runs before new content is set, so lines from an earlier showing
        /// are not left in the popup.
        /// </summary>
        private async Task ShowTransferPackagingOptionAsync()
        {
            // There is one display line per option, in the same order, in the form "Description -
            // Price Symbol".
            string[] displayStrings = new string[transferPackagingOptions.Count]; 

            for (int i = 0; i < transferPackagingOptions.Count; i++)
            {
                displayStrings[i] = transferPackagingOptions[i].Description + " - " + transferPackagingOptions[i].Price.ToString() + " " + ConstantHelper.CurrentCurrencySymbol;
            }

            transferPackagingOptionsSelectionPopup.ClearAll();
            transferPackagingOptionsSelectionPopup.PopupContent = displayStrings;
            transferPackagingOptionsSelectionPopup.Show();

            // The handler unsubscribes itself before acting, so it handles one selection, and
            // later "CustomPopupSelection" messages no longer reach it. A null args, meaning no
            // choice, sends nothing.
            MessagingCenter.Subscribe<StackLayout, PopupModel>(this, "CustomPopupSelection", (s, args) =>
            {
                MessagingCenter.Unsubscribe<StackLayout, PopupModel>(this, "CustomPopupSelection");
                if (args != null)
                {
                    if (transferPackagingOptions == null)
                        return;

                    // The popup numbers its lines from 1 in the options' order.
                    int selection = transferPackagingOptions[args.Index - 1].Id;                  

                    // For example, args.Index 2 selects transferPackagingOptions[1], and that
                    // option's Id is sent.
                    SetTransferPackingChoose(selection);
                }
            });

        }

        /// <summary>
        /// Sends the chosen option id. A ResponseInfo.Code of 1 counts as accepted. Any other code
        /// counts as rejected, and the server's message is shown.
        /// </summary>
        private async void SetTransferPackingChoose(int itemId)
        {
            var taskResponse = await WebApiService.SetTransferPackingChoose(itemId);

            if (taskResponse.IsSucceed)
            {
                var result = (BaseResponInfoModel)taskResponse.Data;

                if (result.ResponseInfo.Code == 1)
                {
                    // On acceptance the cart is reloaded with true, then
                    // DelayedCheckoutActionAsync runs on the main thread with 150.
                    await GetShoppingCartInfoAsync(true);
                    Device.BeginInvokeOnMainThread(   async () => { 
                        await DelayedCheckoutActionAsync(150);
                    });
                }
                else
                {
                    // The inner catch swallows any failure of the alert, and the finally reloads
                    // the cart with false whether or not the alert could be shown.
                    try
                    {
                        try
                        {
                            await DisplayAlert(LocalizationHelper.GetString("Info"), result.ResponseInfo.Message,
                        LocalizationHelper.GetString("Ok"));
                        }
                        catch (Exception) { }
                    }
                    finally
                    {
                        await GetShoppingCartInfoAsync(false);
                    }
                    
                }
            }
            else
            {
                // A failed request still reloads the cart, passing true, before any error alert.
                await GetShoppingCartInfoAsync(true);
                if (taskResponse.ShowError)
                    await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message,
                     LocalizationHelper.GetString("Ok"));
            }

        }

        #endregion

        private async void ContinueShopping_Clicked(object sender, EventArgs e)
        {
            // Builds a route relative to the current Shell location: "/.." steps up one level from
            // it, and HomePage is then navigated to from there.
            var state = Shell.Current.CurrentState;
            await Shell.Current.GoToAsync($"{state.Location}/../{nameof(HomePage)}");
        }

        private async void ProductNote_Clicked(object sender, EventArgs e)
        {
            var button = (ImageButton)sender;
            EnableToggle(button);
            var selectedItem = (ShoppingCartItemModel)button.BindingContext;

            var result = await DisplayPromptAsync(LocalizationHelper.GetString("EnterProductNoteTitle"), LocalizationHelper.GetString("EnterProductNoteMessage"),
            LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"), "", -1, null, selectedItem.OBProductNote);

            if (result != null)
            {
                // The note is written onto the bound model before the update call, so the row's
                // data holds it even while the update is still pending.
                selectedItem.OBProductNote = result;

                UpdateCartItem(selectedItem, BasketUpdateModeEnum.None);
                EnableToggle(button);
            }
            else
                EnableToggle(button);
        }


        /// <summary>
        /// Precondition: Timers must already contain a timer for this id, because its indexer
        /// throws KeyNotFoundException otherwise. Writing RemainingTimes by indexer adds the entry
        /// if it is missing.
        /// </summary>
        private void StartCountDown(long Id)
        {
            RemainingTimes[Id] = Constants.DefaultUpdateCartDelayTimeFromMilliseconds;
            Timers[Id].Start();
        }

        /// <summary>
        /// Resets only the remaining time and leaves the running timer alone, so each further
        /// change pushes the pending update back by the full delay.
        /// </summary>
        private void ReStartCountDown(long Id)
        {
            RemainingTimes[Id] = Constants.DefaultUpdateCartDelayTimeFromMilliseconds;
        }

        /// <summary>
        /// Sets the remaining time to 0 and stops the timer when the stored entry is not null.
        /// </summary>
        private void StopCountDown(long Id)
        {
            RemainingTimes[Id] = 0;
            if (Timers[Id] != null)
                Timers[Id].Stop();
        }


        /// <summary>
        /// Each tick subtracts 5 from the product's remaining time, and the update is sent only
        /// when the value equals 0. For example, a delay of 500 reaches 0 after 100 ticks. The
        /// timer is then stopped, the item is sent with the given mode, and both dictionary entries
        /// are removed so the next change starts a new countdown.
        /// </summary>
        private void OnCountDown(ShoppingCartItemModel selectedItem, BasketUpdateModeEnum mode)
        {
            RemainingTimes[selectedItem.ProductId] -= 5;
            if (RemainingTimes[selectedItem.ProductId] == 0)
            {
                StopCountDown(selectedItem.ProductId);

                UpdateCartItem(selectedItem, mode);
                
                Timers.Remove(selectedItem.ProductId);
                RemainingTimes.Remove(selectedItem.ProductId);
            }
        }

        /// <summary>
        /// Only changes visibility. The shipping cost popup's content is bound elsewhere on the
        /// page.
        /// </summary>
        private void ZenraliaShippingCostViewShow_Clicked(object sender, EventArgs e)
        {
            popupZenraliaShippingCostView.IsVisible = true;
        }

        private void ZenraliaShippingCostClose_Clicked(object sender, EventArgs e)
        {
            popupZenraliaShippingCostView.IsVisible = false;
        }
    }
}
