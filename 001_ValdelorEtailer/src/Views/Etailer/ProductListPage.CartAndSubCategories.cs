/*
 * Runs the product list page's add-to-cart flow, its sub-category strip and its category
 * description panel. A basket tap either adds one unit through the web API, passing the cart's
 * alternative-product option, or sends the user to the login page. Picking a sub-category pushes a
 * new product list page when that category has children; otherwise it reloads this page in place,
 * filtered to that one category, then scrolls the strip to it and shows its description. A
 * one-shot message subscription lets a detail page send back an edited product, which is merged
 * into the list and scrolled to.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Models.Response;
using Valdelor.Etailer.Resources;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Text;
using Plugin.Multilingual;
using Plugin.Multilingual.Abstractions;
using Xamarin.Essentials;
using Valdelor.NotificationSDK.Helpers;
using static Valdelor.Etailer.Helpers.Utils;
using Rg.Plugins.Popup.Extensions;

namespace Valdelor.Etailer.Views.Etailer
{
    public partial class ProductListPage : ContentPage
    {
        /// <summary>
        /// The handler unsubscribes itself before doing anything else, so it runs at most once per
        /// call; this method has to be called again before each detail visit to catch the next
        /// update.
        /// </summary>
        private void HandleProductDetailChanges()
        {
            MessagingCenter.Subscribe<ProductDetailPage, ProductModel>(this, "ProductModelUpdated", (MessagingCenterSender, arg) =>
            {
                MessagingCenter.Unsubscribe<ProductDetailPage, ProductModel>(this, "ProductModelUpdated");
                if(arg != null)
                {
                     //arg => productModel
                    int index = ViewModel.OverrideProduct(arg);
                    // A negative index means there is no position to scroll to, so the update ends
                    // here.
                    if (index < 0) return;
                    // The scroll is posted to the main thread with the index returned by
                    // OverrideProduct.
                    Device.BeginInvokeOnMainThread(async () => { await DelayedScrollAsync(100, index, false); });
                }
            });
        }
        private async void AddBasketButton_Clicked(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            if (button != null && button.BindingContext != null)
            {
                ProductModel product = (ProductModel)button.BindingContext;
                if (product != null)
                {
                    // Registered users always add to the cart; guests add only when the stored
                    // GUEST_ADDTOCART_ENABLED preference is true; everyone else is sent to the
                    // login page.
                    if (UserHelper.GetInstance.IsRegister || (!UserHelper.GetInstance.IsRegister && Valdelor.Etailer.Helpers.Utils.GetBoolPreferences(SharedPreferancesHelper.GUEST_ADDTOCART_ENABLED)))
                    {
                        AddToCart(product);
                    }
                    else
                    {
                        await Shell.Current.Navigation.PushAsync(new LoginPage(false));
                    }
                }
            }

        }
        /// <summary>
        /// The spinner is started on the main thread before the request, and AddToCartAsync stops
        /// it once the API call returns.
        /// </summary>
        private async void AddToCart(ProductModel product)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = true;
            });
            await AddToCartAsync(product);
        }
        private async Task AddToCartAsync(ProductModel product)
        {
            // The cart is fetched only to read its alternative product option; when the cart or
            // its Cart part is null, 0 is sent instead.
            ShoppingCartResponseModel CartModel = await ShoppingCartHelper.GetInstance.GetShoppingCart(null, false, false);

            int AlternativeProductId = 0;
            if (CartModel != null && CartModel.Cart != null)
            {
                AlternativeProductId = CartModel.Cart.AlternativeProductOptions.OBAlternativeProductOption;
            }


            // The quantity sent is always 1, so each tap adds a single unit.
            TaskResponse response = await WebApiService.UpdateProductInCart(product.Name, product.Id, 1, AlternativeProductId, true);
            // The spinner is stopped before the result is checked, so it stops on both success and
            // failure.
            Device.BeginInvokeOnMainThread(() =>
            {
                indicator.IsRunning = false;
            });

            if (response.IsSucceed)
            {
                // On success, Data is cast to AddToCartResponseModel, and its totals refresh the
                // shared cart info shown for this page.
                AddToCartResponseModel result = (AddToCartResponseModel)response.Data;
                ShoppingCartHelper.GetInstance.SetShoppingCartInfo(this, result.TotalAmount, result.TotalProductCount);
                Utils.ShowToast(LocalizationHelper.GetString("Info"), LocalizationHelper.GetString("ProductAddedToCart"), ToastNotificationType.Success, 2);
            }
            else if (response.ShowError)
            {
                // A failure shows an alert only when the response sets ShowError; otherwise it
                // passes silently.
                await DisplayAlert(LocalizationHelper.GetString("Info"), response.Message, LocalizationHelper.GetString("Ok"));
            }
        }
        private async void SubCategoryCollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (SubCategoryCollectionView.SelectedItem != null)
                {
                    CategoryModel selectedItem = (CategoryModel)SubCategoryCollectionView.SelectedItem;

                    // Tapping the category this page already shows does nothing.
                    if (selectedItem != null && selectedItem.Id != CurrentCategoryId)
                    {
                        List<CategoryModel> SubCategories = await CategoryHelper.GetInstance.GetSubCategories(selectedItem.Id);
                        // Clearing the selection lets the same item be tapped again; the resulting
                        // null selection is ignored by the check above.
                        SubCategoryCollectionView.SelectedItem = null;
                        // No sub-categories means a leaf category, which is shown without opening
                        // a deeper level.
                        if (SubCategories == null || SubCategories.Count == 0)
                        {
                            // Without a sibling strip to highlight in, the leaf is opened on a new
                            // page rather than reloaded here.
                            if (SubCategoriesViewModel.Categories == null || SubCategoriesViewModel.Categories.Count == 0)
                            {
                                // This branch runs when Categories is null or empty, and a null
                                // list is passed on as an empty one.
                                await Shell.Current.Navigation.PushAsync(new ProductListPage(new List<int>() { selectedItem.Id }, SubCategoriesViewModel.Categories?.ToList() ?? new List<CategoryModel>(), selectedItem.Name, selectedItem));
                                return;
                            }

                            // Marks the chosen item as selected in the strip before the list is
                            // reloaded.
                            SubCategoriesViewModel.UpdateSelection(selectedItem);

                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                // Both the visible products and the buffer are emptied so items
                                // from the previous category don't mix with the new search.
                                ViewModel.Products.Clear();
                                ProductListBuffer.Clear();
                            });
                            // The filter is narrowed to just the chosen category before the search
                            // starts.
                            filterGroup.SelectedCategoryIds = new List<int>() { selectedItem.Id };
                            AutoLoadStopped = true;
                            GetSearchResults(searchText, CurrentPage, -1);

                            // Upper-cases the first letter only, so "shoes" becomes "Shoes"; an
                            // empty name makes Substring throw.
                            SearchTextLabel.Text = selectedItem.Name.Substring(0, 1).ToUpperInvariant() + selectedItem.Name.Substring(1);
                            TotalResultLabel.Text = string.Empty;

                            ResetLayout();
                            // After 200 ms, the strip scrolls to the chosen item with animation
                            // and its description is shown.
                            Device.BeginInvokeOnMainThread(async () => { await DelayedScrollAsync(200, true, selectedItem); });
                        }
                        else
                        {
                            // A category with children opens a new page that lists the ids from
                            // GetChildlessCategoryIds and uses the sub-categories as its strip.
                            List<int> childLessCategoryIds = await CategoryHelper.GetInstance.GetChildlessCategoryIds(selectedItem.Id);
                            await Shell.Current.Navigation.PushAsync(new ProductListPage(childLessCategoryIds, SubCategories, selectedItem.Name, selectedItem));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Waits the given milliseconds, looks up the item in the strip by Id, shows its
        /// description and centres it; a null Categories list makes the lookup throw, and
        /// SetDescriptionInfos ignores a null match.
        /// </summary>
        public async Task DelayedScrollAsync(int delay, bool scrollWithAnimation, CategoryModel selectedItem)
        {
            try
            {
                await Task.Delay(delay);
                var item = SubCategoriesViewModel.Categories.FirstOrDefault((m) => { return m.Id == selectedItem.Id; });

                SetDescriptionInfos(item);

                SubCategoryCollectionView.ScrollTo(item, position: ScrollToPosition.Center, animate: scrollWithAnimation);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// A null model leaves the panel as it was; otherwise the text container and the image
        /// carousel are each shown only when the category has content for them.
        /// </summary>
        private void SetDescriptionInfos(CategoryModel model)
        {
            if (model != null)
            {
                if (!string.IsNullOrEmpty(model.CategoryDescription))
                {
                    CategoryDescriptionContainer.IsVisible = true;
                    CategoryDescriptionLabel.Text = model.CategoryDescription;
                }
                else
                {
                    CategoryDescriptionContainer.IsVisible = false;
                }

                if (model.CategoryDescriptionImages != null && model.CategoryDescriptionImages.Count > 0)
                {
                    List<BaseItemModel> bases = new List<BaseItemModel>();
                    // Each image string becomes the Name of a BaseItemModel, and the carousel is
                    // rebound to a new view model built from them.
                    foreach (var item in model.CategoryDescriptionImages)
                    {
                        bases.Add(new BaseItemModel() { Name = item });
                    }

                    DescriptionImagesViewModel = new BaseItemViewModel(bases);
                    CategoryDescriptionImagesCarouselView.BindingContext = DescriptionImagesViewModel;
                    CategoryDescriptionImagesContainer.IsVisible = true;
                }
                else
                {
                    // With no images, the view model is replaced by an empty one and the image
                    // container is hidden.
                    DescriptionImagesViewModel = new BaseItemViewModel(new List<BaseItemModel>());
                    CategoryDescriptionImagesContainer.IsVisible = false;
                }
            }
        }
        /// <summary>
        /// Same logic as the overload above, applied to ParentCategoryModel, the category this page
        /// was opened with.
        /// </summary>
        private void SetDescriptionInfos()
        {
            if (ParentCategoryModel != null)
            {
                if (!string.IsNullOrEmpty(ParentCategoryModel.CategoryDescription))
                {
                    CategoryDescriptionContainer.IsVisible = true;
                    CategoryDescriptionLabel.Text = ParentCategoryModel.CategoryDescription;
                }
                else
                {
                    CategoryDescriptionContainer.IsVisible = false;
                }

                if (ParentCategoryModel.CategoryDescriptionImages != null && ParentCategoryModel.CategoryDescriptionImages.Count > 0)
                {
                    List<BaseItemModel> bases = new List<BaseItemModel>();
                    foreach (var item in ParentCategoryModel.CategoryDescriptionImages)
                    {
                        bases.Add(new BaseItemModel() { Name = item });
                    }

                    DescriptionImagesViewModel = new BaseItemViewModel(bases);
                    CategoryDescriptionImagesCarouselView.BindingContext = DescriptionImagesViewModel;
                    CategoryDescriptionImagesContainer.IsVisible = true;
                }
                else
                {
                    DescriptionImagesViewModel = new BaseItemViewModel(new List<BaseItemModel>());
                    CategoryDescriptionImagesContainer.IsVisible = false;
                }
            }
        }
        private async void Image_Clicked(object sender, EventArgs e)
        {
            try
            {
                FFImageLoading.Forms.CachedImage image = (FFImageLoading.Forms.CachedImage)sender;
                // Opens a modal viewer for the tapped image's source; any exception, including a
                // sender that is not a CachedImage, is swallowed.
                await Shell.Current.Navigation.PushModalAsync(new ImageViewerPage(image.Source));
            }
            catch
            {
                
            }
        }
        private void ResetLayout()
        {
            // Slides the action bar, summary, sub-category strip and product list back to zero
            // offset over 200 ms with CubicOut, and fades the actions to full opacity; the task is
            // not awaited, so the caller goes on while the animations run.
            Task.WhenAll(
                    ListActionsContainer.TranslateTo(0, 0, 200, Easing.CubicOut),
                    ListActionsContainer.FadeTo(1, 200),
                    SearchSummaryContainer.TranslateTo(0, 0, 200, Easing.CubicOut),
                    SubCategoriesContainer.TranslateTo(0, 0, 200, Easing.CubicOut),
                    ProductListView.TranslateTo(0, 0, 200, Easing.CubicOut));
        }
    }
}
