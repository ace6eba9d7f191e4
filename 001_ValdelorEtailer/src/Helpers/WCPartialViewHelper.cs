/*
 * Drives the quantity controls of product cells. The add button sends the amount to the cart at
 * once; the plus and minus buttons change the shown FastQuantity right away and send it only when
 * a countdown ends. Each cell passes its own CurrentInfos with the product, amounts, timer and
 * animation views, while the one shared instance keeps a single countdown time and alert flag for
 * all cells. UpdateCartAsync serves both paths, blocking presses during the call and refreshing
 * cart and helpers; LastKnownAmount is what the shown quantity falls back to when an update fails
 * or a delete is declined.
 */
using System;
using System.Threading.Tasks;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using Valdelor.Etailer.Views.Partial;
using Xamarin.Forms;

namespace Valdelor.Etailer.Helpers
{
    public class WCPartialViewHelper
    {
        /// <summary>
        /// Created on the first read of GetInstance and returned from then on, so every cell shares
        /// the fields below.
        /// </summary>
        private static WCPartialViewHelper instance;
        /// <summary>
        /// Countdown left before a pending quantity change is sent. It is set to
        /// Constants.DefaultUpdateCartDelayTimeFromMilliseconds on start or restart, lowered by 5
        /// per tick and set to 0 on stop.
        /// </summary>
        private int time;
        /// <summary>
        /// Lets only one delete confirmation be open at a time across all cells; while it is set, a
        /// press that would ask again does nothing.
        /// </summary>
        private bool DeleteDisplayAlertIsOpen;

        static WCPartialViewHelper()
        {
        }

        private WCPartialViewHelper()
        {
        }

        public static WCPartialViewHelper GetInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WCPartialViewHelper();
                }

                return instance;
            }
        }

        /// <summary>
        /// A null product does nothing. The condition comes down to registered users or guests with
        /// the add-to-cart preference; anyone else is sent to the login page instead.
        /// </summary>
        internal async void AddBasketButton_Clicked(CurrentInfos currentInfos)
        {
            if (currentInfos.CurrentProduct != null)
            {
                if (UserHelper.GetInstance.IsRegister || !UserHelper.GetInstance.IsRegister && Utils.GetBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED))
                {
                    AddToCart(currentInfos);
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new LoginPage(false));
                }
            }
        }

        /// <summary>
        /// Syncs the cell with the cart. For example, Quantity 3 sets both amounts and FastQuantity
        /// to 3, and Quantity 0 sets all three to 1, so the stepper never starts below one.
        /// </summary>
        internal void BindingContext_Changed(CurrentInfos currentInfos)
        {
            if (currentInfos.CurrentProduct != null)
            {
                if (currentInfos.CurrentProduct.Quantity != 0)
                {
                    currentInfos.CurrentAmount = currentInfos.CurrentProduct.Quantity;
                    currentInfos.LastKnownAmount = currentInfos.CurrentProduct.Quantity;
                }
                else
                {
                    currentInfos.CurrentAmount = 1;
                    currentInfos.LastKnownAmount = 1;
                }

                currentInfos.CurrentProduct.FastQuantity = currentInfos.CurrentAmount;
            }
        }

        private async void AddToCart(CurrentInfos currentInfos)
        {
            // Example: minimum 2 and amount 1 asks whether to add 2 instead. Yes raises
            // CurrentAmount to 2 and goes on, while No ends without any request.
            if (currentInfos.CurrentProduct.OrderMinimumQuantity > (decimal)currentInfos.CurrentAmount)
            {
                // Weighed products show the minimum as a decimal in kg; others have it cut to a
                // whole number of pieces.
                var orderMinimumQuantity = currentInfos.CurrentProduct.IsScale ? currentInfos.CurrentProduct.OrderMinimumQuantity : (int)currentInfos.CurrentProduct.OrderMinimumQuantity;
                bool answer = await Shell.Current.DisplayAlert(LocalizationHelper.GetString("Info"), string.Format(LocalizationHelper.GetString("MinPermissibleAmountForAdding"), orderMinimumQuantity, !currentInfos.CurrentProduct.IsScale ? LocalizationHelper.GetString("Pcs") : "kg"), LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No"));
                if (answer)
                {
                    currentInfos.CurrentAmount = (float)currentInfos.CurrentProduct.OrderMinimumQuantity;
                }
                else
                {
                    return;
                }
            }

            await UpdateCartAsync(true, currentInfos);
        }

        /// <summary>
        /// UpdateTheQuantity is true from the add button and false from the countdown. It goes to
        /// the web API and also picks the toast text.
        /// </summary>
        private async Task UpdateCartAsync(bool UpdateTheQuantity, CurrentInfos currentInfos)
        {
            // While this flag is set, the increase and decrease handlers ignore presses, so no new
            // change starts during the request.
            currentInfos.CurrentProduct.IsBusyWithCartUpdate = true;
            ShowLoadingAnimation(currentInfos);

            // The page is read before any await and is later used for the cart info and the error
            // alert.
            var page = (Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage;

            // The cart is read only for its alternative product option; if the cart or its Cart is
            // null, None is sent.
            var shoppingCart = await ShoppingCartHelper.GetInstance.GetShoppingCart(null);
            int alternativeProductOption = (int)AlternativeProductOptions.None;
            if (shoppingCart != null && shoppingCart.Cart != null)
            {
                alternativeProductOption = shoppingCart.Cart.AlternativeProductOptions.OBAlternativeProductOption;
            }
            var addProductResponse = await WebApiService.UpdateProductInCart(currentInfos.CurrentProduct.Name, currentInfos.CurrentProduct.Id, currentInfos.CurrentAmount, alternativeProductOption, UpdateTheQuantity);
            if (addProductResponse.IsSucceed)
            {
                var addCartResponse = (AddToCartResponseModel)addProductResponse.Data;
                currentInfos.CurrentProduct.IsBusyWithCartUpdate = false;
                ShowSuccessAnimation(currentInfos);

                // With the new web service the totals come back in the response; otherwise the
                // cart is fetched again for the page without waiting.
                if (ConstantHelper.IsWebServiceNew)
                {
                    ShoppingCartHelper.GetInstance.SetShoppingCartInfo((ContentPage)page, addCartResponse.TotalAmount, addCartResponse.TotalProductCount);
                }
                else
                {
                    ShoppingCartHelper.GetInstance.GetShoppingCart((ContentPage)page);
                }

                if (UpdateTheQuantity)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductAddedToCart"), ToastNotificationType.Success);
                }
                else if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"), ToastNotificationType.Success);
                }
                else
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"), ToastNotificationType.Info);
                }

                // After the cart is reloaded the product refreshes itself, and its new Quantity
                // becomes the fallback amount for later failures or declined deletes.
                await ShoppingCartHelper.GetInstance.GetShoppingCart(null, true);
                currentInfos.CurrentProduct.ShoppingCartUpdated();
                currentInfos.LastKnownAmount = currentInfos.CurrentProduct.Quantity;
                RecentlyViewedHelper.GetInstance.ShoppingCartUpdated(currentInfos.CurrentProduct.Id);
                HomePageWidgetHelper.GetInstance.ShoppingCartUpdated(currentInfos.CurrentProduct.Id);

                // The page is read again because the user may have moved on during the awaits. The
                // basket page, if shown, is told to reload.
                var page2 = (Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage;
                if (page2.GetType() == typeof(BasketPage))
                {
                    ((BasketPage)page2).HandleBasketNeedsToUpdate();
                }
            }
            else
            {
                // On failure the shown quantity goes back to the last amount known to be in the
                // cart and presses are allowed again. An alert appears only when the response asks
                // for one.
                HideLoadingAnimation(currentInfos);
                currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
                currentInfos.CurrentProduct.IsBusyWithCartUpdate = false;
                if (addProductResponse.ShowError)
                {
                    await page.DisplayAlert(LocalizationHelper.GetString("Info"), addProductResponse.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        private void ShowLoadingAnimation(CurrentInfos currentInfos)
        {
            currentInfos.CurrentProduct.ShowAnimation = true;
            currentInfos.LoadingAnimationView.PlayAnimation();
            currentInfos.LoadingAnimationView.IsVisible = true;
        }

        private void HideLoadingAnimation(CurrentInfos currentInfos)
        {
            currentInfos.LoadingAnimationView.StopAnimation();
            currentInfos.LoadingAnimationView.IsVisible = false;
        }

        private void HideSuccessAnimation(CurrentInfos currentInfos)
        {
            currentInfos.SuccessAnimationView.StopAnimation();
            currentInfos.SuccessAnimationView.IsVisible = false;
            currentInfos.AnimatedGrid.IsVisible = false;
        }

        /// <summary>
        /// The success animation is shown, and after 1800 ms on the main thread it is hidden and
        /// the product's ShowAnimation is cleared.
        /// </summary>
        private void ShowSuccessAnimation(CurrentInfos currentInfos)
        {
            HideLoadingAnimation(currentInfos);

            currentInfos.SuccessAnimationView.PlayAnimation();
            currentInfos.SuccessAnimationView.IsVisible = true;
            currentInfos.AnimatedGrid.IsVisible = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await DelayActionAsync(1800, currentInfos);
            });
        }

        private async Task DelayActionAsync(int delay, CurrentInfos currentInfos)
        {
            await Task.Delay(delay);
            HideSuccessAnimation(currentInfos);
            currentInfos.CurrentProduct.ShowAnimation = false;
        }

        /// <summary>
        /// Three cases follow a step down. Example: a piece product with minimum 3 shown at 3 drops
        /// to 2, below the minimum, so the user is asked to delete it; Yes deletes, No restores the
        /// shown amount. With no minimum, reaching 0 asks the same plainly. Any other result starts
        /// or extends the countdown, so quick presses are sent as one update.
        /// </summary>
        internal async void DecreaseButtonClicked(CurrentInfos currentInfos)
        {
            if (!currentInfos.CurrentProduct.IsBusyWithCartUpdate)
            {
                var page = (Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage;
                DecreaseQuantity(currentInfos);
                // Products with minimum 0 skip this branch, so for them only reaching 0 asks to
                // delete.
                if (currentInfos.CurrentProduct.OrderMinimumQuantity > 0 && currentInfos.CurrentAmount < (float)currentInfos.CurrentProduct.OrderMinimumQuantity)
                {
                    var orderMinimumQuantity = currentInfos.CurrentProduct.IsScale ? currentInfos.CurrentProduct.OrderMinimumQuantity : (int)currentInfos.CurrentProduct.OrderMinimumQuantity;
                    var label = !currentInfos.CurrentProduct.IsScale ? LocalizationHelper.GetString("Pcs") : "kg";
                    if (!DeleteDisplayAlertIsOpen)
                    {
                        DeleteDisplayAlertIsOpen = true;
                        bool answer = await page.DisplayAlert(string.Format(LocalizationHelper.GetString("MinPermissibleAmountForDeleting"), orderMinimumQuantity, label), LocalizationHelper.GetString("AreYouSureToDelete"), LocalizationHelper.GetString("Yes"), LocalizationHelper.GetString("No"));
                        if (answer)
                        {
                            DeleteCartItem(currentInfos);
                        }
                        else
                        {
                            currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
                        }

                        DeleteDisplayAlertIsOpen = false;
                    }
                }
                else if (currentInfos.CurrentAmount == 0)
                {
                    if (!DeleteDisplayAlertIsOpen)
                    {
                        DeleteDisplayAlertIsOpen = true;
                        bool answer = await page.DisplayAlert(LocalizationHelper.GetString("DeletingCartItemAlertTitle"), LocalizationHelper.GetString("AreYouSureToDelete"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));
                        if (answer)
                        {
                            DeleteCartItem(currentInfos);
                        }
                        else
                        {
                            currentInfos.CurrentProduct.FastQuantity = currentInfos.LastKnownAmount;
                        }

                        DeleteDisplayAlertIsOpen = false;
                    }
                }
                else
                {
                    // A running timer only has its time reset, which moves the send later without
                    // starting a second timer.
                    if (currentInfos.Timer.IsRunning())
                    {
                        ReStartCountDown(currentInfos);
                    }
                    else
                    {
                        StartCountDown(currentInfos);
                    }
                }
            }
        }

        /// <summary>
        /// Starts from the shown FastQuantity, not CurrentAmount, so repeated presses build on what
        /// the user sees. Example: weighed product at 1.5 with step 0.5 goes to 1.0; the result is
        /// rounded to one decimal to keep float steps tidy. At 0 the amount stays unchanged.
        /// </summary>
        private void DecreaseQuantity(CurrentInfos currentInfos)
        {
            currentInfos.CurrentAmount = currentInfos.CurrentProduct.FastQuantity;

            if (currentInfos.CurrentProduct.IsScale)
            {
                if (currentInfos.CurrentAmount != 0f)
                {
                    currentInfos.CurrentAmount -= (float)Math.Round(currentInfos.CurrentProduct.OrderStep, 1);
                    currentInfos.CurrentAmount = (float)Math.Round(currentInfos.CurrentAmount, 1);
                }
            }
            else
            {
                if (currentInfos.CurrentAmount != 0f)
                {
                    currentInfos.CurrentAmount -= 1;
                }
            }

            currentInfos.CurrentProduct.FastQuantity = currentInfos.CurrentAmount;
        }

        /// <summary>
        /// Finds the cart item that holds this product and deletes it.
        /// </summary>
        private async void DeleteCartItem(CurrentInfos currentInfos)
        {
            var itemId = ShoppingCartHelper.GetInstance.GetItemIdByProductId(currentInfos.CurrentProduct.Id);
            await DeleteCartItemAsync(itemId, currentInfos);
        }

        /// <summary>
        /// On success the cart and the helpers are refreshed and all three amounts reset to 1,
        /// ready for a new add. On failure the amounts stay as they are.
        /// </summary>
        private async Task DeleteCartItemAsync(float itemId, CurrentInfos currentInfos)
        {
            TaskResponse result = await WebApiService.DeleteCartItemAsync(itemId);
            var page = (Shell.Current?.CurrentItem?.CurrentItem as IShellSectionController)?.PresentedPage;
            if (result.IsSucceed)
            {
                await ShoppingCartHelper.GetInstance.GetShoppingCart((ContentPage)page);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductRemovedFromCart"), ToastNotificationType.Info);
                currentInfos.CurrentProduct.ShoppingCartUpdated();
                RecentlyViewedHelper.GetInstance.ShoppingCartUpdated(currentInfos.CurrentProduct.Id);
                HomePageWidgetHelper.GetInstance.ShoppingCartUpdated(currentInfos.CurrentProduct.Id);
                currentInfos.CurrentAmount = 1;
                currentInfos.LastKnownAmount = 1;
                currentInfos.CurrentProduct.FastQuantity = 1;
            }
            else if (result.ShowError)
            {
                await page.DisplayAlert(LocalizationHelper.GetString("Info"), result.Message, LocalizationHelper.GetString("Ok"));
            }
        }

        /// <summary>
        /// No upper limit is checked here; every accepted press adds one step and starts or extends
        /// the countdown.
        /// </summary>
        internal void IncreaseButtonClicked(CurrentInfos currentInfos)
        {
            if (!currentInfos.CurrentProduct.IsBusyWithCartUpdate)
            {
                IncreaseQuantity(currentInfos);
                if (currentInfos.Timer.IsRunning())
                {
                    ReStartCountDown(currentInfos);
                }
                else
                {
                    StartCountDown(currentInfos);
                }
            }
        }

        /// <summary>
        /// Example: weighed product at 1.0 with step 0.5 becomes 1.5; a piece product goes up by
        /// exactly one.
        /// </summary>
        private void IncreaseQuantity(CurrentInfos currentInfos)
        {
            currentInfos.CurrentAmount = currentInfos.CurrentProduct.FastQuantity;

            if (currentInfos.CurrentProduct.IsScale)
            {
                currentInfos.CurrentAmount += (float)Math.Round(currentInfos.CurrentProduct.OrderStep, 1);
                currentInfos.CurrentAmount = (float)Math.Round(currentInfos.CurrentAmount, 1);
            }
            else
            {
                currentInfos.CurrentAmount += 1;
            }

            currentInfos.CurrentProduct.FastQuantity = currentInfos.CurrentAmount;
        }

        /// <summary>
        /// Both events are raised with a null sender and null args when the countdown starts or
        /// stops.
        /// </summary>
        public event EventHandler CountDownStarted;

        public event EventHandler CountDownStopped;

        /// <summary>
        /// A widget view hears the countdown only while it is on a page. Taken off, it leaves both
        /// events and its stopped handler runs, so it lets go of what the start handler took.
        /// </summary>
        internal void FollowCountDown(bool onPage, EventHandler started, EventHandler stopped)
        {
            // Removing first means calling this again does not attach the same handler twice;
            // removing one that was never attached has no effect.
            CountDownStarted -= started;
            CountDownStopped -= stopped;
            if (onPage)
            {
                CountDownStarted += started;
                CountDownStopped += stopped;
            }
            else
            {
                stopped(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resets the shared time before starting this cell's timer, then tells listeners that a
        /// countdown has begun.
        /// </summary>
        private void StartCountDown(CurrentInfos currentInfos)
        {
            time = Constants.DefaultUpdateCartDelayTimeFromMilliseconds;
            currentInfos.Timer.Start();

            CountDownStarted?.Invoke(null, null);
        }

        /// <summary>
        /// Only the shared time is reset; the timer already running keeps ticking toward the new
        /// end.
        /// </summary>
        private void ReStartCountDown(CurrentInfos currentInfos)
        {
            time = Constants.DefaultUpdateCartDelayTimeFromMilliseconds;
        }

        /// <summary>
        /// Listeners hear of the stop only when the cell has a timer to stop.
        /// </summary>
        private void StopCountDown(CurrentInfos currentInfos)
        {
            time = 0;
            if (currentInfos.Timer != null)
            {
                currentInfos.Timer.Stop();

                CountDownStopped?.Invoke(null, null);
            }
        }

        /// <summary>
        /// Called on each running cell's timer tick and counts the shared time down by 5; a cell
        /// whose timer still runs after another cell's reached 0 sends its update on its next tick.
        /// </summary>
        internal async void OnCountDown(CurrentInfos currentInfos)
        {
            // Example: with 10 left, two ticks reach 0, stop the timer and send the update. An
            // amount of 0 sends nothing, since the decrease prompts handle that case.
            time -= 5;
            if (time <= 0)
            {
                StopCountDown(currentInfos);
                if (currentInfos.CurrentAmount != 0)
                {
                    await UpdateCartAsync(false, currentInfos);
                }
            }
        }
    }
}
