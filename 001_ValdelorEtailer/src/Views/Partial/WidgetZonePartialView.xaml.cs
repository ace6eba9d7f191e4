/*
 * Shows a row of products for one widget zone in the CollectionView cwContent, and lets the user
 * open a product or the full list. Tapping a product first subscribes to the "ProductModelUpdated"
 * message and then pushes the detail page. When that page sends back an updated model, it replaces
 * the matching entry in WidgetSource and the row scrolls back to it. WidgetSource, WidgetZone and
 * ContentId are set once in the constructor and used by the later steps.
 */
using Valdelor.Etailer.Helpers;
using Valdelor.Etailer.Models;
using Valdelor.Etailer.Services;
using Valdelor.Etailer.Views.Etailer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Valdelor.Etailer.Views.Partial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WidgetZonePartialView : Grid
    {
        public static readonly BindableProperty WidgetTitleProperty = BindableProperty.Create("WidgetTitle", typeof(string), typeof(WidgetZonePartialView), null, BindingMode.OneWay);

        public string WidgetTitle
        {
            get => (string)GetValue(WidgetTitleProperty);
            set
            {
                // Null assignments through this setter are ignored, so the last non-null title
                // stays.
                if (value != null)
                {
                    SetValue(WidgetTitleProperty, value);
                    OnPropertyChanged("");
                }
            }
        }

        List<ProductModel> WidgetSource = new List<ProductModel>();
        string WidgetZone;
        int ContentId;
        public WidgetZonePartialView(List<ProductModel> Source, string widgetZone, int contentId)
        {
            InitializeComponent();

            // Lets the XAML bind to WidgetTitle on this view itself.
            BindingContext = this;

            // The caller's list instance is kept, not copied, so later replacements also change
            // the caller's list.
            WidgetSource = Source;
            this.cwContent.ItemsSource = WidgetSource;

            WidgetZone = widgetZone;
            ContentId = contentId;


            Device.BeginInvokeOnMainThread(() =>
            {
                WidgetIndicator.IsRunning = false;
            });
        }

        public async void OnCollectionViewSelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            var currentSelection = e.CurrentSelection.FirstOrDefault() as ProductModel;
            var collectionView = (CollectionView)sender;
            // Clearing the selection lets the same product be tapped again, because selecting an
            // already selected item raises no change.
            if (currentSelection != null)
            {
                // Clear selection
                collectionView.SelectedItem = null;

                // Subscribing before the push makes sure a message sent from the detail page is
                // received.
                HandleProductDetailChanges();

                await Shell.Current.Navigation.PushAsync(new ProductDetailPage(currentSelection.Id));
            }
        }

        void HandleProductDetailChanges()
        {
            MessagingCenter.Subscribe<ProductDetailPage, ProductModel>(this, "ProductModelUpdated", (MessagingCenterSender, arg) =>
            {
                // Unsubscribing first makes the handler run at most once per subscription.
                MessagingCenter.Unsubscribe<ProductDetailPage, ProductModel>(this, "ProductModelUpdated"); 

                if (arg != null)
                {
                    // Returns -1 if the product is not in the row; then there is nothing to scroll to.
                    int index = OverrideProduct(arg);
                    if (index < 0) return;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await DelayedScrollAsync(100, index, false);
                    });
                }
            });
        }

        /// <summary>
        /// Replaces the product with the same Id in place and returns its index. If no product
        /// matches, IndexOf gives -1, RemoveAt throws, the empty catch swallows it and -1 is
        /// returned.
        /// </summary>
        int OverrideProduct(ProductModel arg)
        {
            int index = -1;

            try
            {
                ProductModel existObj = WidgetSource.Where(x => x.Id == arg.Id).FirstOrDefault();
                index = WidgetSource.IndexOf(existObj);
                WidgetSource.RemoveAt(index);

                WidgetSource.Insert(index, arg);

                // reset ItemsSource
                cwContent.ItemsSource = new List<ProductModel>();
                cwContent.ItemsSource = WidgetSource;
            }
            catch { }

            return index;
        }

        public async Task DelayedScrollAsync(int delay, int lastKnownScrollPosition, bool scrollWithAnimation)
        {
            // Waits the given delay (100 ms when called from HandleProductDetailChanges) before
            // scrolling the item at that index to the start.
            await Task.Delay(delay);

            cwContent.ScrollTo(WidgetSource[lastKnownScrollPosition], null, ScrollToPosition.Start, scrollWithAnimation);
        }

        private async void PromotionsListViewSeeAll_Clicked(object sender, EventArgs e)
        {
            // Passes the title, zone and content id so the full list page shows the same zone.
            await Shell.Current.Navigation.PushAsync(new CaruselProductListPage(WidgetTitle,WidgetZone,ContentId));
        }
    }
}
