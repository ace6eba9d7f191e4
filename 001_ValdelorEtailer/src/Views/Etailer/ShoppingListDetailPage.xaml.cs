/*
 * Code-behind for a page that shows the products of one shopping list and lets the user rename the
 * list, open a product, add it to the cart or remove it from the list. The constructor starts the
 * product fetch, which binds a ShoppingListProductViewModel to the page when it succeeds. Each
 * server action follows the same pattern: an async void wrapper turns the busy indicator on, and
 * an awaited Task method calls WebApiService, turns the indicator off and shows a toast or an
 * alert. The first time the page is built, a nested repeating timer swings a sample SwipeView open
 * and shut until the tutorial popup is closed, and the page's appear and disappear events pause
 * and resume that loop.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShoppingListDetailPage : ContentPage
    {
        /// <summary>
        /// Runs a repeating callback on the UI timer and can be stopped and restarted.
        /// Device.StartTimer keeps calling the lambda while it returns true, so the loop ends on
        /// the first tick after its captured token is cancelled.
        /// </summary>
        public class TutorialTimer
        {
            public TutorialTimer(TimeSpan timespan, Action callback)
            {
                this.timespan = timespan;
                this.callback = callback;
                this.cancellation = new CancellationTokenSource();
            }

            public void Start()
            {
                CancellationTokenSource cts = this.cancellation; // safe copy
                // Each Start begins a new loop bound to the token current at that moment. Example:
                // Start captures token A; Stop cancels A and installs B, so the A loop returns
                // false on its next tick; a later Start loops on B.
                Device.StartTimer(this.timespan,
                    () =>
                    {
                        if (cts.IsCancellationRequested) return false;
                        this.callback.Invoke();
                        return true;
                    });
            }

            public void Stop()
            {
                // Swapping in a fresh source before cancelling the old one lets Start be called
                // again afterwards without its new loop seeing a cancelled token.
                Interlocked.Exchange(ref this.cancellation, new CancellationTokenSource()).Cancel();
            }

            private readonly Action callback;
            private readonly TimeSpan timespan;
            private CancellationTokenSource cancellation;
        }

        private ShoppingListProductViewModel ViewModel;
        private int shoppingListId;
        private string shoppingListName;
        private TutorialTimer timer;
        /// <summary>
        /// Chooses which way the next OnTime tick moves the sample swipe: open when false, close
        /// when true.
        /// </summary>
        private bool isSwipeViewOpen = false;

        public ShoppingListDetailPage(int shoppingListId, string shoppingListName)
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");

            this.shoppingListId = shoppingListId;
            this.shoppingListName = shoppingListName;

            Title = LocalizationHelper.GetString("ShoppingList");
            txtShoppinglistDescriptionDetail.Text = shoppingListName;

            // Not awaited, so the constructor returns while the list is still loading.
            GetShoppingListDetail();

            // The preference is saved as soon as the tutorial is shown, so the animation starts
            // only on the first page build that finds the flag unset.
            if (!Utils.GetBoolPreferences(Constants.keyShoppingListDetailTutorialSeen))
            {
                StartTutorialAnimation();
            }
        }

        private void StartTutorialAnimation()
        {
            ShowTutorial();
            // Each tick flips the sample between open and closed, so one full open-and-close cycle
            // takes 3000 ms.
            timer = new TutorialTimer(TimeSpan.FromMilliseconds(1500), OnTime);
            timer.Start();
        }

        private void StopTutorialAnimation()
        {
            // The timer exists only if the tutorial was started, and that is also the only path
            // that makes the popup visible.
            if (timer != null)
            {
                timer.Stop();
                HideTutorial();
            }
        }

        private void OnTime()
        {
            if (!isSwipeViewOpen)
            {
                // Opens the left items with animation; the next tick closes them again.
                SwipeViewSample.Open(OpenSwipeItem.LeftItems, true);
                isSwipeViewOpen = true;
            }
            else
            {
                SwipeViewSample.Close(true);
                isSwipeViewOpen = false;
            }
        }

        /// <summary>
        /// Click handler for closing the popup; it ends the swipe loop and hides the popup for
        /// good.
        /// </summary>
        public async void SwipeViewPopUpClose_Clicked(object sender, EventArgs e)
        {
            StopTutorialAnimation();
        }

        private async void ShowTutorial()
        {
            SwipeViewPopUp.IsVisible = true;
            // Not awaited by the caller, so the popup shows before the flag has finished saving.
            await Utils.SaveBoolPreferences(Constants.keyShoppingListDetailTutorialSeen, true);
        }

        private void HideTutorial()
        {
            SwipeViewPopUp.IsVisible = false;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Restarts the swipe loop while the tutorial popup is still shown; Stop() first ends
            // any loop already running so only one runs at a time.
            if (timer != null && SwipeViewPopUp.IsVisible)
            {
                timer.Stop();
                timer.Start();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaves the popup visible, so OnAppearing can restart the loop when the user returns.
            timer?.Stop();
        }

        private async void GetShoppingListDetail()
        {
            // Wraps the fetch with the busy indicator; RemoveFromShoppingListAsync also calls this
            // to reload the list after a removal.
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await GetShoppingListDetailAsync();
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });
        }

        private async Task GetShoppingListDetailAsync()
        {
            var response = await WebApiService.GetShoppingListProducts(shoppingListId);
            if (response.IsSucceed)
            {
                // The service returns untyped Data, so a successful response must carry a
                // List<ShoppingListDetailModel>.
                var result = (List<ShoppingListDetailModel>)response.Data;
                ViewModel = new ShoppingListProductViewModel(result);
                BindingContext = ViewModel;
            }
            else
            {
                // On failure the field gets an empty view model, but BindingContext is not
                // reassigned here.
                ViewModel = new ShoppingListProductViewModel(new List<ShoppingListDetailModel>());
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        public async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedItem = (ShoppingListDetailModel)list_shopping_list_detail.SelectedItem;
            // Acts only on a real selection in single mode. Clearing SelectedItem below fires this
            // handler again with a null item, which this check turns away, so only one page is
            // pushed.
            if ((list_shopping_list_detail.SelectionMode == SelectionMode.Single) && (selectedItem != null))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await DelayedActionAsync(150, selectedItem);
                });
            }
        }

        public async Task DelayedActionAsync(int delay, ShoppingListDetailModel selectedItem)
        {
            // The 150 ms pause leaves the selection visible briefly before it is cleared and the
            // product page opens.
            await Task.Delay(delay);
            list_shopping_list_detail.SelectedItem = null;
            await Navigation.PushAsync(new ProductDetailPage(selectedItem.ProductId));
        }

        private async void ShoppingListEdit_Clicked(object sender, EventArgs e)
        {
            string currentName = txtShoppinglistDescriptionDetail.Text;
            // The prompt has no length limit (-1), uses the default keyboard and starts with the
            // current name; it returns null on Cancel.
            string text = await DisplayPromptAsync(LocalizationHelper.GetString("ShoppingList"), LocalizationHelper.GetString("EnterShoppingListName"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"), "", -1, null, currentName);

            // Null, empty and whitespace-only answers are all rejected, so the list is never
            // renamed to blank.
            if ((text != null) && (!string.IsNullOrEmpty(text) && !string.IsNullOrWhiteSpace(text)))
            {
                // Not awaited: the label shows the new name right away, even if the save later
                // fails.
                UpdateShoppingListName(text);
                txtShoppinglistDescriptionDetail.Text = text;
            }
        }

        private async void UpdateShoppingListName(string text)
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await UpdateShoppingListNameAsync(text);
        }

        private async Task UpdateShoppingListNameAsync(string value)
        {
            var model = new ShoppingListModel();
            model.Id = shoppingListId;
            model.Description = value;

            var response = await WebApiService.SaveShoppingList(model);

            // Turns the indicator off once the server replies, before the result is checked.
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });

            if (response.IsSucceed)
            {
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ChangesSaved"), ToastNotificationType.Success, 2);
            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        public async void OnAddBasket(object sender, EventArgs e)
        {
            // The handler is raised by a swipe MenuItem whose BindingContext is the row's
            // ShoppingListDetailModel.
            var menuItem = (MenuItem)sender;
            var productInfo = (ShoppingListDetailModel)menuItem.BindingContext;

            if (productInfo != null)
            {
                // Registered users can always add to the cart; guests can only when the guest
                // add-to-cart preference is set. Everyone else is sent to the login page.
                if (UserHelper.GetInstance.IsRegister || (!UserHelper.GetInstance.IsRegister && Utils.GetBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED)))
                {
                    AddToCart(productInfo);
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new LoginPage(false));
                }
            }
        }

        private async void AddToCart(ShoppingListDetailModel product)
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await AddToCartAsync(product);
        }

        private async Task AddToCartAsync(ShoppingListDetailModel product)
        {
            // The cart is read first only to get its alternative product option; with no cart the
            // option stays 0.
            var cartResponse = await ShoppingCartHelper.GetInstance.GetShoppingCart(null);

            int alternativeProductOption = 0;
            if ((cartResponse != null) && (cartResponse.Cart != null))
            {
                alternativeProductOption = cartResponse.Cart.AlternativeProductOptions.OBAlternativeProductOption;
            }

            // Adds a quantity of 1 of the product to the cart.
            var response = await WebApiService.UpdateProductInCart(product.ProductName, product.ProductId, 1, alternativeProductOption, true);

            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });

            if (response.IsSucceed)
            {
                var data = (AddToCartResponseModel)response.Data;

                // Updates the shared cart totals from the response, then fetches the cart again
                // after the toast.
                ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, data.TotalAmount, data.TotalProductCount);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductAddedToCart"), ToastNotificationType.Success, 2);
                await ShoppingCartHelper.GetInstance.GetShoppingCart(null, true);
            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        public async void OnDelete(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var productInfo = (ShoppingListDetailModel)menuItem.BindingContext;

            if (productInfo != null)
            {
                // Sends the row's Id, not its ProductId, as a one-element list.
                RemoveFromShoppingList(new List<int>() { productInfo.Id });
            }
        }

        private async void RemoveFromShoppingList(List<int> productIds)
        {
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = true; });
            await RemoveFromShoppingListAsync(productIds);
        }

        private async Task RemoveFromShoppingListAsync(List<int> productIds)
        {
            var response = await WebApiService.RemoveShoppingListItem(shoppingListId, productIds);
            Device.BeginInvokeOnMainThread(() => { indicator.IsRunning = false; });

            if (response.IsSucceed)
            {
                // Reloads the whole list instead of removing the row locally; the reload is not
                // awaited, so the toast shows while it runs.
                GetShoppingListDetail();
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductRemovedFromShoppingList"), ToastNotificationType.Success, 2);
            }
            else
            {
                if (response.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }
    }
}
