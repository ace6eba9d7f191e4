/*
 * Shows one product and lets the user pick a quantity, add it to or update it in the shopping
 * cart, put it on a shopping list, choose an alternative-product option, magnify its image or
 * share it. A constructor given a product id or a barcode starts an async load from WebApiService;
 * until that load finishes, CurrentProduct is null and the handlers that dereference it should not
 * run. After loading, the product becomes the BindingContext. CurrentAmount holds the selected
 * quantity and is copied into CurrentProduct.FastQuantity so bindings can show it. Cart changes go
 * through UpdateCartAsync, which then tells the cart, recently viewed and home widget helpers.
 */
using FFImageLoading.Forms;
using Lottie.Forms;
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Interfaces;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Partial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Etailer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductDetailPage : ContentPage
    {
        /// <summary>
        /// Sent to GetProductInfo together with CurrentProductId; the barcode constructor leaves
        /// the id at 0 and the id constructor leaves this empty.
        /// </summary>
        private string SearchBarcode = string.Empty;

        /// <summary>
        /// Quantity edited by the stepper and sent to UpdateProductInCart; BindProduct and
        /// SetCartProgress reset it from the cart or the order minimum.
        /// </summary>
        private float CurrentAmount = 1;

        private int CurrentProductId;
        private ProductModel CurrentProduct;
        /// <summary>
        /// Cast to int and sent with every cart update; it stays at the enum default until the user
        /// picks something in the popup.
        /// </summary>
        private AlternativeProductOptions CurrentAlternativeProductOption;

        /// <summary>
        /// Replaced whole each time GeShoppingListAsync loads the lists successfully.
        /// </summary>
        private List<ShoppingListModel> shoppingList = new List<ShoppingListModel>();

        public ProductDetailPage()
        {
            InitializeComponent();

            // Empty title so pages pushed on top of this one show no text next to their back
            // arrow.
            NavigationPage.SetBackButtonTitle(this, "");

            // The null-conditional skips logging when no analytics service is registered with
            // DependencyService.
            DependencyService.Get<IFirebaseAnalyticsService>()?.SetCurrentScreen(typeof(ProductDetailPage).Name, typeof(ProductDetailPage).Name);
        }

        private void SetVisibilityOfNonCommonViews()
        {
            rewardPointContainer.IsVisible = false;
            percentageDiffContainer.IsVisible = false;
            specialPriceStrContainer.IsVisible = false;
        }

        /// <summary>
        /// GetProductDetail is async void, so the constructor returns before the product arrives.
        /// </summary>
        public ProductDetailPage(int ProductId) : this()
        {
            CurrentProductId = ProductId;

            GetProductDetail();
        }

        public ProductDetailPage(string Barcode) : this()
        {
            SearchBarcode = Barcode;

            GetProductDetail();
        }

        /// <summary>
        /// Runs every time the page is shown, so quantity and button text pick up cart changes made
        /// elsewhere. It also clears a spinner left running by AddToBasket_Clicked.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SetCartProgress();

            Btn_indicator.IsRunning = false;
            Btn_indicatorFrame.IsVisible = false;
        }

        /// <summary>
        /// Chooses the starting quantity and the cart button text. An order minimum of 0 or 1
        /// counts as no minimum. If the product is not in the cart and its minimum is above one,
        /// the selector starts at that minimum: minimum 3 gives FastQuantity 3, CurrentAmount 3 and
        /// "AddBasket". Otherwise it starts at 1. If the product is already in the cart, the cart
        /// quantity is used and the button says "UpdateTheBasket".
        /// </summary>
        public void SetCartProgress()
        {
            decimal tmpOrderMinQty = 0;
            var isOrderMinQtyAssigned = false;

            if (CurrentProduct != null && CurrentProduct.OrderMinimumQuantity != 0 && CurrentProduct.OrderMinimumQuantity != 1)
            {
                // Non-scale products get a whole-number minimum by truncation, so 2.7 becomes 2.
                // Scale products keep fractions such as 0.5, but these fail the "> 1" test below
                // and start at 1.
                tmpOrderMinQty = CurrentProduct.IsScale ? CurrentProduct.OrderMinimumQuantity : ((int)CurrentProduct.OrderMinimumQuantity);

                isOrderMinQtyAssigned = true;
            }
            else
            {
                isOrderMinQtyAssigned = false;
            }

            if (CurrentProduct != null)
            {
                // A Qty of zero means the product is not in the cart.
                if (ShoppingCartHelper.GetInstance.IsProductInShoppingCart(CurrentProduct.Id).Qty == 0)
                {
                    // check the product is min qty 
                    if (isOrderMinQtyAssigned && tmpOrderMinQty > 1)
                    {
                        CurrentProduct.FastQuantity = (float)tmpOrderMinQty;
                        CurrentAmount = (float)tmpOrderMinQty;
                        CartProgressButton.Text = LocalizationHelper.GetString("AddBasket");
                    }
                    else
                    {
                        CurrentProduct.FastQuantity = 1;
                        CurrentAmount = 1;
                        CartProgressButton.Text = LocalizationHelper.GetString("AddBasket");
                    }
                }
                else
                {
                    CurrentProduct.FastQuantity = ShoppingCartHelper.GetInstance.IsProductInShoppingCart(CurrentProduct.Id).Qty;
                    CurrentAmount = CurrentProduct.FastQuantity;
                    CartProgressButton.Text = LocalizationHelper.GetString("UpdateTheBasket");
                }

                RibbonViewContainer.CurrentProduct = CurrentProduct;
            }
        }

        /// <summary>
        /// Async void wrapper so the constructors can start the load. The indicator is toggled on
        /// the main thread before and after it.
        /// </summary>
        private async void GetProductDetail()
        {
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
            await GetProductDetailAsync();
            Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
        }

        /// <summary>
        /// Get Product Detail from Server
        /// </summary>
        /// <returns></returns>
        private async Task GetProductDetailAsync()
        {
            var taskResponse = await WebApiService.GetProductInfo(CurrentProductId, SearchBarcode);

            // On failure the message is shown only when the response asks for it. The page then
            // navigates back with "..", so the user never stays on an empty detail page.
            if (taskResponse.IsSucceed)
            {
                var result = (ProductInfoResponseModel)taskResponse.Data;

                CurrentProduct = result.Product;

                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent(EventName.ViewItem, new Dictionary<object, object>
                {
                    { ParameterName.ItemId, CurrentProduct.Id.ToString() },
                    { ParameterName.ItemName, CurrentProduct.Name.ToString() }
                });


                // Publishes the loaded product with this page as sender to any
                // "ProductModelUpdated" subscribers.
                MessagingCenter.Send(this, "ProductModelUpdated", CurrentProduct);

                BindProduct();
            }
            else
            {
                if (taskResponse.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message, LocalizationHelper.GetString("Ok"));
                }

                await Shell.Current.GoToAsync("..");
            }
        }

        private void BindProduct()
        {
            if (CurrentProduct != null)
            {
                if (ShoppingCartHelper.GetInstance.IsProductInShoppingCart(CurrentProduct.Id).Qty == 0)
                {
                    CurrentProduct.FastQuantity = 1;
                    CurrentAmount = 1;
                }
                else
                {
                    CurrentProduct.FastQuantity = ShoppingCartHelper.GetInstance.IsProductInShoppingCart(CurrentProduct.Id).Qty;
                    CurrentAmount = CurrentProduct.FastQuantity;
                }

                // After the defaults above, so an order minimum above one is what the selector starts from.
                SetCartProgress();

                // Assigned after the quantity is settled, so the first render binds to the final
                // FastQuantity.
                BindingContext = CurrentProduct;

                RecentlyViewedHelper.GetInstance.AddToRecentlyViewed(CurrentProduct);
            }
            else
            {
                ShowEnmtyView();
            }
        }

        private void ShowEnmtyView()
        {
        }

        /// <summary>
        /// Fills the popup with the display names of all options and subscribes for one answer. The
        /// handler unsubscribes on the first message, so each click gets exactly one selection. A
        /// null answer means nothing was chosen and resets the option to None with the placeholder
        /// text.
        /// </summary>
        private async void AlternativeOptionsButtonClicked(object sender, EventArgs e)
        {
            alternativeProductSelectionPopup.PopupContent = null;

            alternativeProductSelectionPopup.PopupContent = AlternativeProductOptionsHelper.All.Select(type => type.ItemName).ToArray();

            alternativeProductSelectionPopup.Show();

            MessagingCenter.Subscribe<StackLayout, PopupModel>(this, "CustomPopupSelection", (s, args) =>
            {
                MessagingCenter.Unsubscribe<StackLayout, PopupModel>(this, "CustomPopupSelection");

                if (args != null)
                {
                    // The chosen title is mapped back to its option by display name, so the first
                    // option carrying that name wins. Its ItemId is then turned into the enum
                    // value.
                    var selectedItemId = AlternativeProductOptionsHelper.All.Where(a => a.ItemName.Equals(args.Title)).FirstOrDefault().ItemId;
                    CurrentAlternativeProductOption = (AlternativeProductOptions)Enum.ToObject(typeof(AlternativeProductOptions), selectedItemId);
                    AlternativeProductOptionsButton.Text = AlternativeProductOptionsHelper.GetItemName(CurrentAlternativeProductOption);
                }
                else
                {
                    CurrentAlternativeProductOption = AlternativeProductOptions.None;
                    AlternativeProductOptionsButton.Text = LocalizationHelper.GetString("SelectOne");
                }
            }, null);
        }

        /// <summary>
        /// Unregistered users are sent to login instead of the list flow.
        /// </summary>
        private async void AddToListButtonClicked(object sender, EventArgs e)
        {
            if (UserHelper.GetInstance.IsRegister == false)
            {
                await Shell.Current.Navigation.PushAsync(new LoginPage(false));
            }
            else
            {
                Device.BeginInvokeOnMainThread(() => indicator.IsRunning = true);
                await GeShoppingListAsync();
                Device.BeginInvokeOnMainThread(() => indicator.IsRunning = false);
            }
        }

        /// <summary>
        /// Get Shopping List from Server
        /// </summary>
        /// <returns></returns>
        private async Task GeShoppingListAsync()
        {
            var taskResponse = await WebApiService.GetShoppingList();

            if (taskResponse.IsSucceed)
            {
                shoppingList = (List<ShoppingListModel>)taskResponse.Data;

                if (shoppingList.Count <= 0)
                {
                    var result = await DisplayPromptAsync(LocalizationHelper.GetString("CreateNewShoppingList"), LocalizationHelper.GetString("PleaseEnterShoppingListName"), LocalizationHelper.GetString("Ok"), LocalizationHelper.GetString("Cancel"));

                    if (!string.IsNullOrEmpty(result))
                    {
                        var newItem = new ShoppingListModel { Description = result, Id = 0 };

                        var response = await ShoppingListHelper.SaveShoppingList(this, newItem);

                        if (response)
                        {
                            // This recursion reloads the lists after a successful save; an empty
                            // or cancelled prompt ends the flow without saving.
                            await GeShoppingListAsync();
                        }
                    }
                }
                else
                {
                    if (shoppingList.Count == 1)
                    {
                        await ShoppingListHelper.AddProductShoppingList(this, shoppingList[0].Id, CurrentProduct.Id);
                    }
                    else
                    {
                        string action = await DisplayActionSheet(LocalizationHelper.GetString("AddToShoppingList"), LocalizationHelper.GetString("Cancel"), null, shoppingList.Select(lst => lst.Description).ToArray());

                        if ((action != null) && (!action.Equals(LocalizationHelper.GetString("Cancel"))))
                        {
                            // Lists are matched by description, so if descriptions repeat, the
                            // first list wins; ids of 0 or below are not used.
                            var selectedShoppingListId = shoppingList.Where(a => a.Description.Equals(action)).FirstOrDefault().Id;

                            if (selectedShoppingListId > 0)
                            {
                                await ShoppingListHelper.AddProductShoppingList(this, selectedShoppingListId, CurrentProduct.Id);
                            }
                        }
                    }
                }
            }
            else
            {
                if (taskResponse.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message, LocalizationHelper.GetString("Ok"));
                }
            }
        }

        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Flips the current state rather than setting it, so calls must come in pairs to restore
        /// the original state.
        /// </summary>
        private void EnableToggle(View view)
        {
            view.IsEnabled = !view.IsEnabled;
        }

        private async void btnMagnify_Clicked(object sender, EventArgs eventArgs)
        {
            try
            {
                // The image and both buttons are disabled while the viewer is pushed, so repeated
                // taps cannot push it twice; the second set of toggles re-enables them.
                EnableToggle(productImage);
                EnableToggle(magnifyImageButton);
                EnableToggle(shareImageButton);
                await Shell.Current.Navigation.PushModalAsync(new ImageViewerPage(CurrentProduct.ImageMidUrl));
                EnableToggle(productImage);
                EnableToggle(magnifyImageButton);
                EnableToggle(shareImageButton);
            }
            catch { }
        }

        private async void btnShare_Clicked(object sender, EventArgs eventArgs)
        {
            try
            {
                // Disabled for the duration of the share call, then re-enabled by the second set
                // of toggles.
                EnableToggle(productImage);
                EnableToggle(magnifyImageButton);
                EnableToggle(shareImageButton);
                await Utils.ShareText(GetProductShareTitle(), getProductShareText());
                EnableToggle(productImage);
                EnableToggle(magnifyImageButton);
                EnableToggle(shareImageButton);
            }
            catch { }
        }

        #region ShareMethods
        /// <summary>
        /// Builds "Name -- " + RestUrl + slug + "?P=" + id, where the slug is the lower-cased name
        /// with spaces as hyphens. For example, "Red Apple" with id 42 gives "Red Apple -- " +
        /// RestUrl + "red-apple?P=42". An empty name gives an empty string.
        /// </summary>
        private string getProductShareText()
        {
            var finalUrl = string.Empty;

            if (!string.IsNullOrEmpty(CurrentProduct.Name))
            {
                try
                {
                    finalUrl = CurrentProduct.Name + " -- " + ConstantHelper.RestUrl + CurrentProduct.Name.ToLowerInvariant().Replace(" ", "-") + "?P=" + CurrentProduct.Id;
                }
                catch (Exception) { }
            }

            return finalUrl;
        }

        private string GetProductShareTitle()
        {
            return CurrentProduct.Name;
        }
        #endregion ShareMethods


        /// <summary>
        /// Guests may use the cart only when the GUEST_ADDTOCART_ENABLED preference is set;
        /// everyone else goes to login. AddToCart and UpdateCart are async void, so the one-second
        /// delay only keeps the spinner visible for a fixed time and does not wait for the server.
        /// After an add, the button switches to "UpdateTheBasket".
        /// </summary>
        private async void AddToBasket_Clicked(object sender, EventArgs e)
        {
            Btn_indicatorFrame.IsVisible = true;
            Btn_indicator.IsRunning = true;
            if (UserHelper.GetInstance.IsRegister || (!UserHelper.GetInstance.IsRegister && Utils.GetBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED)))
            {
                if (ShoppingCartHelper.GetInstance.IsProductInShoppingCart(CurrentProduct.Id).Qty == 0f)
                {
                    AddToCart();
                    await Task.Delay(1000);
                    CartProgressButton.Text = LocalizationHelper.GetString("UpdateTheBasket");
                    Btn_indicatorFrame.IsVisible = false;
                    Btn_indicator.IsRunning = false;
                }
                else
                {
                    UpdateCart();
                    await Task.Delay(1000);
                    Btn_indicatorFrame.IsVisible = false;
                    Btn_indicator.IsRunning = false;
                }
            }
            else
            {
                await Shell.Current.Navigation.PushAsync(new LoginPage(false));
            }
        }

        public void ShowLoadingAnimation()
        {
            LoadingAnimationView.PlayAnimation();
            LoadingAnimationView.IsVisible = true;
        }

        public void HideLoadingAnimation()
        {
            LoadingAnimationView.StopAnimation();
            LoadingAnimationView.IsVisible = false;
        }

        public void HideSuccessAnimation()
        {
            SuccessAnimationView.StopAnimation();
            SuccessAnimationView.IsVisible = false;
            grdAnimation.IsVisible = false;
        }

        /// <summary>
        /// Replaces the loading animation with the success animation and hides it again after 1800
        /// ms on the main thread.
        /// </summary>
        public void ShowSuccessAnimation()
        {
            HideLoadingAnimation();
            SuccessAnimationView.PlayAnimation();
            SuccessAnimationView.IsVisible = true;
            grdAnimation.IsVisible = true;

            Device.BeginInvokeOnMainThread(async () =>
            {
                await DelayActionAsync(1800);
            });
        }

        private async Task DelayActionAsync(int delay)
        {
            await Task.Delay(delay);

            HideSuccessAnimation();
        }

        /// <summary>
        /// Update the Shopping Cart
        /// </summary>
        public async void UpdateCart()
        {
            await UpdateCartAsync(false);
        }

        /// <summary>
        /// Add to the Shopping Cart
        /// </summary>
        public async void AddToCart()
        {
            await UpdateCartAsync(true);
        }

        /// <summary>
        /// AddToCart passes true and UpdateCart passes false; the flag is sent to the server and
        /// also picks which toast appears. The cart is fetched before sending CurrentAmount and the
        /// option. On success, the cart summary comes from the response when IsWebServiceNew is
        /// set, and otherwise from a full GetShoppingCart call. On failure, FastQuantity falls back
        /// to the product's Quantity so the selector does not show an amount that was never saved.
        /// </summary>
        private async Task UpdateCartAsync(bool UpdateTheQuantity)
        {
            ShowLoadingAnimation();

            await ShoppingCartHelper.GetInstance.GetShoppingCart(null);

            var taskResponse = await WebApiService.UpdateProductInCart(CurrentProduct.Name, CurrentProduct.Id, CurrentAmount, (int)CurrentAlternativeProductOption, UpdateTheQuantity);

            if (taskResponse.IsSucceed)
            {
                var successData = (AddToCartResponseModel)taskResponse.Data;

                ShowSuccessAnimation();

                if (ConstantHelper.IsWebServiceNew)
                {
                    ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, successData.TotalAmount, successData.TotalProductCount);
                }
                else
                {
                    ShoppingCartHelper.GetInstance.GetShoppingCart(this, 0);
                }

                if (UpdateTheQuantity == true)
                {
                    Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductAddedToCart"), ToastNotificationType.Success, 2);
                }
                else
                {
                    // The only difference between these two branches is the toast type: Success
                    // for this customer, Info for all others.
                    if (App.AppCustomer == ValdelorMobileEtailerCustomerEnum.Zalmera)
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"), ToastNotificationType.Success, 2);
                    else
                        Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ShoppingCartUpdated"), ToastNotificationType.Info, 2);
                }

                CurrentProduct.IsBusyWithCartUpdate = false;
                // The cart is reloaded before notifying the product and the recently viewed and
                // home widget helpers, so they can read the new quantity for this product.
                await ShoppingCartHelper.GetInstance.GetShoppingCart(null, true);
                CurrentProduct.ShoppingCartUpdated();
                RecentlyViewedHelper.GetInstance.ShoppingCartUpdated(CurrentProduct.Id);
                HomePageWidgetHelper.GetInstance.ShoppingCartUpdated(CurrentProduct.Id);
            }
            else
            {
                HideLoadingAnimation();

                if (taskResponse.ShowError)
                {
                    await DisplayAlert(LocalizationHelper.GetString("Info"), taskResponse.Message, LocalizationHelper.GetString("Ok"));
                }

                CurrentProduct.FastQuantity = CurrentProduct.Quantity;
            }
        }

        private void IncreaseButtonClicked(object sender, EventArgs e)
        {
            IncreaseQuantity(CurrentProduct);

            // Copied to FastQuantity so the bound quantity label follows the change.
            CurrentProduct.FastQuantity = CurrentAmount;
        }

        /// <summary>
        /// Steps down, then undoes the step when it would go below the order minimum or reach zero.
        /// For example, a non-scale item with minimum 2 at amount 2 drops to 1, triggers the
        /// warning in "kg" or localized pieces, and is raised back to 2. With no minimum, going
        /// from 1 to 0 is reversed silently.
        /// </summary>
        private async void DecreaseButtonClicked(object sender, EventArgs e)
        {
            DecreaseQuantity(CurrentProduct);

            if (CurrentProduct != null && CurrentAmount < (float)CurrentProduct.OrderMinimumQuantity)
            {
                await DisplayAlert(LocalizationHelper.GetString("Info"), string.Format(LocalizationHelper.GetString("MinPermissibleAmountWarning"), (float)CurrentProduct.OrderMinimumQuantity, CurrentProduct.UnitCode == "kg" ? "kg" : LocalizationHelper.GetString("Pcs")), LocalizationHelper.GetString("Ok"));
                IncreaseQuantity(CurrentProduct);
            }
            else if (CurrentAmount == 0)
            {
                IncreaseQuantity(CurrentProduct);
            }

            CurrentProduct.FastQuantity = CurrentAmount;
        }

        /// <summary>
        /// Scale items move by the order step rounded to one decimal, so a step of 0.5 takes 1 to
        /// 1.5. The sum is rounded again so float drift does not pile up. All other items move by
        /// 1.
        /// </summary>
        private void IncreaseQuantity(ProductModel selectedItem)
        {
            if (selectedItem.IsScale)
            {
                CurrentAmount += (float)Math.Round(selectedItem.OrderStep, 1);
                CurrentAmount = (float)Math.Round(CurrentAmount, 1);
            }
            else
            {
                CurrentAmount += 1;
            }
        }

        /// <summary>
        /// Mirrors IncreaseQuantity with the same rounding; going below the minimum or to zero is
        /// handled by DecreaseButtonClicked.
        /// </summary>
        private void DecreaseQuantity(ProductModel selectedItem)
        {
            if (selectedItem.IsScale)
            {
                CurrentAmount -= (float)Math.Round(selectedItem.OrderStep, 1);
                CurrentAmount = (float)Math.Round(CurrentAmount, 1);
            }
            else
            {
                CurrentAmount -= 1;
            }
        }
    }
}
